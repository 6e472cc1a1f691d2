/*
 * Turns a three-letter language code into an English language name by matching the
 * ThreeLetterISOLanguageName of .NET neutral cultures.
 */
using System.Globalization;

namespace Tricycle.Globalization
{
    public interface ILanguageService
    {
        string GetName(string code);
    }

    public class LanguageService : ILanguageService
    {
        // ISO 639-2/B codes whose /T form, the one .NET knows, differs.
        static readonly Dictionary<string, string> TerminologyCodes =
            "alb:sqi arm:hye baq:eus bur:mya chi:zho cze:ces dut:nld fre:fra geo:kat ger:deu gre:ell ice:isl mac:mkd mao:mri may:msa per:fas rum:ron slo:slk tib:bod wel:cym"
            .Split(' ').ToDictionary(p => p.Substring(0, 3), p => p.Substring(4));

        public string GetName(string code)
        {
            // For example, "ger" becomes "deu", whose culture is German.
            if (code != null && TerminologyCodes.TryGetValue(code, out var terminologyCode))
            {
                code = terminologyCode;
            }

            // Null or unmatched codes give null, and every call scans all neutral cultures.
            return CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                              .FirstOrDefault(c => c.ThreeLetterISOLanguageName == code)?.EnglishName;
        }
    }
}
