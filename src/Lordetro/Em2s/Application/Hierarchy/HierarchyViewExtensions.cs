using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Runtime;
using System;
using System.Linq;

namespace Lordetro.Em2s.Application.Hierarchy
{
    /// <summary>
    /// Registration is idempotent per view type: the first name registered for a type wins, and
    /// later calls with another name are ignored.
    /// </summary>
    public static class HierarchyViewExtensions
    {
        /// <summary>
        /// Registers the specified hierarchy view type [<typeparamref name="THierarchyView"/>] using the specified name [<paramref name="name"/>].
        /// </summary>
        /// <typeparam name="THierarchyView">The type of the hierarchy view to register.</typeparam>
        /// <param name="context">The context.</param>
        /// <param name="name">The name of the registration.</param>
        public static void RegisterNamedHierarchyView<THierarchyView>(this RuntimeInitializationContext context, string name)
            where THierarchyView : class, IHierarchyView
        {
            ValidationHelper.IsNotNull(name, nameof(name));

            // We do not register if the hierarchy has been already registered.
            if (IsAlreadyRegistered<THierarchyView>(context))
            {
                return;
            }

            // The registration record is a singleton instance, which is what lets
            // IsAlreadyRegistered find it through ImplementationInstance. The view itself is
            // transient, so each resolve yields a new instance.
            context.Services.AddSingleton(new NamedHierarchyViewRegistration(name, typeof(THierarchyView)));
            context.Services.AddTransient<THierarchyView>();
        }

        /// <summary>
        /// Determines whether the specified hierarchy view is already registered.
        /// </summary>
        /// <typeparam name="THierarchyView">The type of the hierarchy view.</typeparam>
        /// <param name="context">The context.</param>
        /// <returns><c>true</c> if hierarchy view is already registered; Otherwise, <c>false</c>.</returns>
        private static bool IsAlreadyRegistered<THierarchyView>(RuntimeInitializationContext context)
            where THierarchyView : class, IHierarchyView
        {
            // This scans only descriptors added as instances. A registration added through a
            // factory or by type would not be detected.
            return context.Services.Any(s =>
            {
                if (s.ServiceType == typeof(NamedHierarchyViewRegistration) &&
                    s.ImplementationInstance is NamedHierarchyViewRegistration registration)
                {
                    return registration.HierarchyViewType == typeof(THierarchyView);
                }

                return false;
            });
        }
    }

    /// <summary>
    /// Describes the registration of the named hierarchy view.
    /// </summary>
    public class NamedHierarchyViewRegistration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NamedHierarchyViewRegistration"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hierarchyViewType">Type of the hierarchy view.</param>
        public NamedHierarchyViewRegistration(string name, Type hierarchyViewType)
        {
            Name = name;
            HierarchyViewType = hierarchyViewType;
        }

        /// <summary>
        /// Gets the registered name to identify the registration.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the type of the hierarchy view.
        /// </summary>
        /// <value>
        /// The type of the hierarchy view.
        /// </value>
        public Type HierarchyViewType { get; }
    }
}
