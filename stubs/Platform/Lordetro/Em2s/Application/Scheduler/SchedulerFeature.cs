// Stand-in for the missing platform: registration of the tasks that the scheduler runs.
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Scheduler;

public class SchedulerOptions
{
    private readonly IServiceCollection services;

    public SchedulerOptions(IServiceCollection services) => this.services = services;

    public SchedulerOptions RegisterTasks(Action<TaskRegistrationContext> register)
    {
        var context = new TaskRegistrationContext();
        register(context);
        foreach (var registration in context.Registrations)
        {
            services.AddSingleton(registration);
        }

        return this;
    }
}

public static class SchedulerFeatureExtensions
{
    public static Features Scheduler(this Features features, Action<SchedulerOptions> configure)
    {
        configure(new SchedulerOptions(features.Services));
        return features;
    }
}
