namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// Les noms de groupe utilisés dans le projet.
/// </summary>
/// <remarks> ⚠️ NOTE : Ces valeurs doivent être uniques et ne jamais être modifiées, au risque de corrompre la base de données. </remarks>
/// <remarks> Suffix les groupes en fonction de la version : v1, v2, v3, etc. </remarks>
internal static class ApiGroupNames
{
    /// <summary>
    /// Les éléments suivants en développement sous ce groupe.
    /// <para> - <see cref="NavigationNodeTags.ManagePublicAnalyticViews" />  </para>
    /// </summary>
    public const string CommonV1 = "em2s.common.v1";

    /// <summary>
    /// Métadonnées de gestion des tableaux de bord.
    /// </summary>
    public const string DashboardV1 = "em2s.dashboard.v1";

    /// <summary>
    /// Gestion des tâches.
    /// </summary>
    public const string TaskV1 = "em2s.task.v1";

    /// <summary>
    /// Métadonnées de gestion des utilisateurs.
    /// </summary>
    public const string UserManagementV1 = "em2s.user-management.v1";

    /// <summary>
    /// Métadonnées de gestion des espaces de travail.
    /// </summary>
    public const string WorkspaceV1 = "em2s.workspace.v1";

    /// <summary>
    /// Métadonnées de gestion des espaces d'audit.
    /// </summary>
    public const string AuditV1 = "em2s.audit.v1";

    /// <summary>
    /// Métadonnées de gestion des cartes.
    /// </summary>
    public const string MapV1 = "em2s.map.v1";

    /// <summary>
    /// Métadonnées de gestion des zones de messages.
    /// </summary>
    public const string MessageAreaV1 = "em2s.message-area.v1";

    /// <summary>
    /// Métadonnées de gestion des commentaires d'entité
    /// </summary>
    public const string EntityCommentV1 = "em2s.entity-comment.v1";

    /// <summary>
    /// Métadonnées de gestion des données acquises.
    /// </summary>
    public const string AcquisitionV1 = "em2s.acquisition.v1";
}
