// Stand-in for the missing platform: the Aspose licence call, a no-op because the paid library is not used.
namespace Lordetro.Em2s.Application.AsposeLicense;

public static class AsposeLicense
{
    public static void SetAsposeLicense()
    {
    }
}
