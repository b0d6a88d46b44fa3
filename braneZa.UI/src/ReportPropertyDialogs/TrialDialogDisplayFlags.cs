/*
 * Combinable bit flags; setting both gives the value 3.
 */
using System;

namespace TorriRa.UI.ReportPropertyDialogs
{
    [Flags]
    public enum TrialDialogDisplayFlags
    {
        TrialInformation = 0x1,
        EnterLicense = 0x2
    };
}
