using System;

namespace TorriRa.RDL
{
    /// <summary>
    /// Checks every name being added or renamed against the allowed character set before the base
    /// bookkeeping runs.
    /// </summary>
    internal sealed class ClsCompliantIdentifier : BaseIdentifier
    {
        internal ClsCompliantIdentifier(Report report) : base(report)
        {
        }

        internal static void Check(string name)
        {
            if (name.Length == 0)
            {
                LOGGER.Warn("RDLEngine.RDLObjects.NameNotEmpty");
                throw new RDLException("RDLEngine.RDLObjects.NameNotEmpty");
            }

            // Check that name contains valid characters
            int cp = Char.ConvertToUtf32(name, 0);
            // A first character above 255 passes because of the last condition; within 0 to 255,
            // the accepted first characters are 64 to 90, 97 to 122, 192 to 255, 142, 158 and 159.
            if ((cp < 64 || cp > 90) &&   // accept A to Z or ...
                (cp < 97 || cp > 122) &&  // accept a through z or ...
                (cp < 192 || cp > 255) &&    // accept a range above z or ...
                cp != 142 &&                // accept a special case for capital z with caron
                cp != 158 &&                // accept a special case for small z with caron
                cp != 159 &&                // accept a special case for capital y with umlaut
                cp <= 255)                  // 255 is the last char in the range
            {
                LOGGER.Warn("RDLEngine.RDLObjects.InvalidStartCharacter");
                throw new RDLException("RDLEngine.RDLObjects.ContainsInvalidCharacter",
                    new object[] { name });
            }

            // Later characters follow the same ranges, and digits and underscore are also allowed.
            for (int i = 1; i < name.Length; i++)
            {
                cp = Char.ConvertToUtf32(name, i);
                if ((cp < 48 || cp > 57) &&   // accept 0 through 9
                    (cp < 65 || cp > 90) &&   // accept A to Z or ...
                    (cp < 97 || cp > 122) &&  // accept a through z or ...
                    (cp < 192 || cp > 255) &&    // accept a range above z or ...
                    cp != 142 &&                // accept a special case for capital z with caron
                    cp != 158 &&                // accept a special case for small z with caron
                    cp != 159 &&                // accept a special case for capital y with umlaut
                    cp != 95 &&                 // accept _
                    cp <= 255)                  // 255 is the last char in the range
                {
                    LOGGER.Warn("RDLEngine.RDLObjects.ContainsInvalidCharacter");
                    throw new RDLException("RDLEngine.RDLObjects.ContainsInvalidCharacter",
                        new object[] { name });
                }
            }
        }

        /// <summary> Add an element name to dictionary </summary>
        internal override void AddElementName(string name, BusinessLayer.Report.IReportLink reportLink)
        {
            Check(name);
            base.AddElementName(name, reportLink);
        }

        /// <summary> Renames an item already in the dictionary </summary>
        internal override void Rename(string oldName, string newName, BusinessLayer.Report.IReportLink reportLink)
        {
            // Only the new name is checked; the old name may have been stored before this check
            // existed.
            Check(newName);
            base.Rename(oldName, newName, reportLink);
        }

    }
}
