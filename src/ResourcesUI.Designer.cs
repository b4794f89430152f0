namespace Lordetro.Em2s.Application.Web.API {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourcesUI {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourcesUI() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lordetro.Em2s.Application.Web.API.ResourcesUI", typeof(ResourcesUI).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AuthLogFailureStatus {
            get {
                return ResourceManager.GetString("AuthLogFailureStatus", resourceCulture);
            }
        }
        
        internal static string AuthLogSuccessStatus {
            get {
                return ResourceManager.GetString("AuthLogSuccessStatus", resourceCulture);
            }
        }
        
        internal static string DashboardNameDuplicateOf {
            get {
                return ResourceManager.GetString("DashboardNameDuplicateOf", resourceCulture);
            }
        }
        
        internal static string ExportFileName {
            get {
                return ResourceManager.GetString("ExportFileName", resourceCulture);
            }
        }
        
        internal static string HierarchyNotFoundException {
            get {
                return ResourceManager.GetString("HierarchyNotFoundException", resourceCulture);
            }
        }
        
        internal static string MessageAreaCreatedAuditCritical {
            get {
                return ResourceManager.GetString("MessageAreaCreatedAuditCritical", resourceCulture);
            }
        }
        
        internal static string MessageAreaCreatedAuditInformation {
            get {
                return ResourceManager.GetString("MessageAreaCreatedAuditInformation", resourceCulture);
            }
        }
        
        internal static string MessageAreaCreatedAuditWarning {
            get {
                return ResourceManager.GetString("MessageAreaCreatedAuditWarning", resourceCulture);
            }
        }
        
        internal static string MessageAreaDeletedAuditCritical {
            get {
                return ResourceManager.GetString("MessageAreaDeletedAuditCritical", resourceCulture);
            }
        }
        
        internal static string MessageAreaDeletedAuditInformation {
            get {
                return ResourceManager.GetString("MessageAreaDeletedAuditInformation", resourceCulture);
            }
        }
        
        internal static string MessageAreaDeletedAuditWarning {
            get {
                return ResourceManager.GetString("MessageAreaDeletedAuditWarning", resourceCulture);
            }
        }
        
        internal static string MessageAreaLogAudit {
            get {
                return ResourceManager.GetString("MessageAreaLogAudit", resourceCulture);
            }
        }
        
        internal static string MessageAreaUpdatedAuditCritical {
            get {
                return ResourceManager.GetString("MessageAreaUpdatedAuditCritical", resourceCulture);
            }
        }
        
        internal static string MessageAreaUpdatedAuditInformation {
            get {
                return ResourceManager.GetString("MessageAreaUpdatedAuditInformation", resourceCulture);
            }
        }
        
        internal static string MessageAreaUpdatedAuditWarning {
            get {
                return ResourceManager.GetString("MessageAreaUpdatedAuditWarning", resourceCulture);
            }
        }
        
        internal static string NodeNotFoundException {
            get {
                return ResourceManager.GetString("NodeNotFoundException", resourceCulture);
            }
        }
        
        internal static string RuntimeSchedulerMandatory {
            get {
                return ResourceManager.GetString("RuntimeSchedulerMandatory", resourceCulture);
            }
        }
        
        internal static string TimeZoneNotIANA {
            get {
                return ResourceManager.GetString("TimeZoneNotIANA", resourceCulture);
            }
        }
    }
}
