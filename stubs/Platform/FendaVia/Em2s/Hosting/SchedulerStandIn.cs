// Stand-in for the missing platform: the runtime scheduler, which runs task workflows in the background.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class RuntimeScheduler : IRuntimeScheduler, IScheduler
{
    public ITaskInstance Run(IExecutionContext executionContext, LocalizableString name, Func<ITaskExecutionContext, ITaskWorkflow> factory, ManualTaskOptions options) => throw new NotImplementedException();

    public IEnumerable<TaskDefinition> FindTasks(TaskCriteria criteria) => throw new NotImplementedException();
}

internal static class SchedulerStandInServiceCollectionExtensions
{
    public static IServiceCollection AddSchedulerStandIn(this IServiceCollection services) => services
        .AddSingleton<RuntimeScheduler>()
        .AddSingleton<IRuntimeScheduler>(sp => sp.GetRequiredService<RuntimeScheduler>())
        .AddSingleton<IScheduler>(sp => sp.GetRequiredService<RuntimeScheduler>());
}
