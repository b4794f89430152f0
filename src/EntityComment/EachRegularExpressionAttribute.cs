using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Web.API.EntityComment;

/// <summary>
/// A regular expression that each item of a collection of strings must match.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class EachRegularExpressionAttribute(string pattern) : RegularExpressionAttribute(pattern)
{
    public override bool IsValid(object value) => value is IEnumerable<string> items ? items.All(item => base.IsValid(item)) : base.IsValid(value);
}
