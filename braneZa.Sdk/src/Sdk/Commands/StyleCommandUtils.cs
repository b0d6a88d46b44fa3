using System;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;


namespace TorriRa.Sdk.Commands
{
    public static class StyleCommandUtils
    {
        /// <summary>
        /// Determines if all borders (Left,Right,Top,Bottom) have a BorderType of None.
        /// </summary>
        /// <param name="rdlStyle">Style ojbect instance.</param>
        /// <returns><c>true</c> if BorderType is None for all borders, <c>false</c> otherwise.</returns>
        public static bool IsBorderStyleNone(Style rdlStyle)
        {
            // The comparison is case-insensitive because both sides are lowercased. A null Source
            // on any side throws NullReferenceException.
            string NONE = "none";

            // Default is not checked, only the four sides.
            return
                NONE.Equals(rdlStyle.BorderStyle.Bottom.Source.ToLower())
                && NONE.Equals(rdlStyle.BorderStyle.Top.Source.ToLower())
                && NONE.Equals(rdlStyle.BorderStyle.Left.Source.ToLower())
                && NONE.Equals(rdlStyle.BorderStyle.Right.Source.ToLower());
        }
    }
}
