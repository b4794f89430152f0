namespace Lordetro.Em2s.Application.Web.API.Configuration;

/// <summary>
/// The logo and favicon of the web client; the paths are read at start and sent as base64.
/// </summary>
public class WebClientVisualSettings
{
    public string CompanyLogoPath { get; set; }

    public string CompanyLogoMimeType { get; set; }

    public string CompanyLogoBase64 { get; set; }

    public string FavIconPath { get; set; }

    public string FavIconMimeType { get; set; }

    public string FavIconBase64 { get; set; }
}
