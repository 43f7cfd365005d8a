/*
 * Fills in ActivationVM with an empty title, a relative logo path and all three links, which
 * selects the three-link layout.
 */
using Torbenex;
using RalneRa.Apps.Contract;
using Thingie.WPF;

namespace RalneRa.Licensing
{
    public class QSActivationVM : ActivationVM
    {
        public QSActivationVM(IDialogService dialogService) : base(dialogService, "", "resources\\logo_qs.png",
            "https://ralnera.example/pricing/",
            "https://ralnera.example/generate-trial-key/",
            "https://ralnera.example/generate-community-key/"
            )
        {

        }

    }
}
