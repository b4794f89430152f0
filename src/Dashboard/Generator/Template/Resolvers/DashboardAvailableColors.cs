/*
 * Holds a fixed palette of #RRGGBB color strings for dashboards, split into two groups marked HIGH
 * and SOFT.
 */
namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

public static class DashboardAvailableColors
{
    /// <summary>
    /// The HIGH group fills indexes 0 to 66 and the SOFT group fills 67 to 86, 87 entries in all.
    /// Readers see the entries in exactly this order, so reordering or inserting shifts the color
    /// at every later index.
    /// </summary>
    public static readonly string[] Defaults = {
        // HIGH
        "#0165B6" , "#89A200" , "#7D2BA1" , "#952168" , "#2294D2" , "#676767" , "#B45003" , "#42A3BD" ,
        "#050608" , "#9BC4E5" , "#310106" , "#04640D" , "#FB5514" , "#E115C0" , "#00587F" , "#0BC582" ,
        "#FEB8C8" , "#9E8317" , "#01190F" , "#847D81" , "#58018B" , "#B70639" , "#703B01" , "#F7F1DF" ,
        "#118B8A" , "#4AFEFA" , "#FCB164" , "#796EE6" , "#000D2C" , "#53495F" , "#F95475" , "#61FC03" ,
        "#5D9608" , "#DE98FD" , "#98A088" , "#4F584E" , "#248AD0" , "#5C5300" , "#9F6551" , "#BCFEC6" ,
        "#932C70" , "#2B1B04" , "#B5AFC4" , "#D4C67A" , "#AE7AA1" , "#C2A393" , "#0232FD" , "#6A3A35" ,
        "#BA6801" , "#168E5C" , "#16C0D0" , "#C62100" , "#014347" , "#233809" , "#42083B" , "#82785D" ,
        "#023087" , "#B7DAD2" , "#196956" , "#8C41BB" , "#ECEDFE" , "#2B2D32" , "#94C661" , "#F8907D" ,
        "#895E6B" , "#788E95" , "#FB6AB8",
        
        // SOFT
        "#1ABC9C", "#2ECC71", "#3498DB" , "#9B59B6" , "#34495E", "#16A085", "#27AE60", "#2980B9", "#8E44AD", "#2C3E50",
        "#F1C40F", "#E67E22", "#E74C3C", "#ECF0F1", "#95A5A6", "#F39C12", "#D35400", "#C0392B", "#BDC3C7", "#7F8C8D"
    };
}
