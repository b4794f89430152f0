using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API;

internal static class ControllerBaseExtensions
{
    /// <summary>
    /// A 200 answer whose type is that of the action's result.
    /// </summary>
    public static ActionResult<T> OkTyped<T>(this ControllerBase controller, T value) => controller.Ok(value);
}
