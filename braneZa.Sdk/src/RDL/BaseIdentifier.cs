using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using TorriRa.BusinessLayer;
using TorriRa.Logging;

namespace TorriRa.RDL
{
    /// <summary>
    /// Tracks the element names used in one report so each stays unique, and keeps for every base
    /// name (the name with its trailing digits removed) the lowest number not yet taken, so new
    /// names can be numbered without a scan.
    /// </summary>
    internal class BaseIdentifier
    {
        // Name Helpers
        private Report _Report;     // owner of this collection

        /// <summary> Prevent adding duplicate names </summary>
        private Dictionary<string, BusinessLayer.Report.IReportLink> _Names =
            new Dictionary<string, BusinessLayer.Report.IReportLink>(new CaseInsensitiveCompare());
        /// <summary> Track the first free number for each base name </summary>
        private Dictionary<string, int> _FirstFreeNumber =
            new Dictionary<string, int>(new CaseInsensitiveCompare());

        /// <summary>
        /// Declared here but not read anywhere in this class.
        /// </summary>
        protected static bool ClsCompliant = true;

        protected static readonly ILogger LOGGER = BusinessLayer.SDK.GetLogger(typeof(BaseIdentifier));

        internal BaseIdentifier(Report report)
        {
            _Report = report;
        }

        /// <summary> Utility function to Throw exception if query parameter name is not valid </summary>
        public static bool CheckQueryParameter(string name)
        {
            if (name.Length == 0)
            {
                LOGGER.Warn("RDLEngine.RDLObjects.EmptyQueryParameterName");
                throw new RDLException("RDLEngine.RDLObjects.EmptyQueryParameterName");
            }

            // Only the first character is checked against letters; because 64 is included in the
            // range, '@' is also accepted as a first character.
            int cp = Char.ConvertToUtf32(name, 0);
            if ((cp < 64 || cp > 90) &&   // accept A to Z or ...
                (cp < 97 || cp > 122))       // accept a through z
            {
                LOGGER.Warn("RDLEngine.RDLObjects.InvalidStartQueryParameterName");
                throw new RDLException("RDLEngine.RDLObjects.InvalidStartQueryParameterName");
            }

            // Later characters may be ASCII digits, ASCII letters or underscore; anything else
            // throws after logging a warning.
            for (int i = 1; i < name.Length; i++)
            {
                cp = Char.ConvertToUtf32(name, i);
                if ((cp < 48 || cp > 57) &&   // accept 0 through 9
                    (cp < 65 || cp > 90) &&   // accept A to Z 
                    (cp < 97 || cp > 122) &&  // accept a through z
                    cp != 95)                 // accept _
                {
                    LOGGER.Warn("RDLEngine.RDLObjects.InvalidQueryParameterName");
                    throw new RDLException("RDLEngine.RDLObjects.InvalidQueryParameterName");
                }
            }
            // All checked out OK
            return true;
        }

        /// <summary> Add an element name to dictionary </summary>
        virtual internal void AddElementName(string name,
            BusinessLayer.Report.IReportLink reportLink)
        {
            // The shared clone and factory reports build throwaway objects, so their names are
            // never tracked and can never collide.
            if (this._Report == Report.ReportForClone ||
                this._Report == Report.ReportForFactory)
                return;

            // Ensure name isn't already used
            if (this._Names.ContainsKey(name))
            {
                // A free name is worked out only so the message can suggest it; it is not stored,
                // and the duplicate is still passed on to Add below.
                string unique = CreateDefaultName(name, reportLink, false);
                RDLExceptionHelper.NameOccupiedMessage(name,
                    this._Names[name].GetType().Name, unique);
            }

            // Track first free number
            int suffixInt;
            // The base name gets a counter starting at 1 the first time it is seen, so
            // LocateNextFreeNumber has a value to step up from.
            string namePrefix = Strip(name, out suffixInt);
            if (!this._FirstFreeNumber.ContainsKey(namePrefix))
                this._FirstFreeNumber[namePrefix] = 1;

            // Ok to add new name
            this._Names.Add(name, reportLink);
            // Must run after the Add, so the counter moves past the number the new name has just
            // used.
            this.LocateNextFreeNumber(namePrefix);
        }

        /// <summary> Renames an item already in the dictionary </summary>
        virtual internal void Rename(string oldName, string newName, BusinessLayer.Report.IReportLink reportLink)
        {
            // If they are the same don't need to do anything
            if (oldName == newName ||
                this._Report == Report.ReportForClone ||
                this._Report == Report.ReportForFactory)
                return;

            // Ensure new name isn't already used
            if (this._Names.ContainsKey(newName))
            {
                // This is a programming error and should be caught somewhere
                string type = this._Names[newName].GetType().Name;
                string unique = CreateDefaultName(newName, reportLink, false);
                RDLExceptionHelper.NameOccupiedMessage(newName, type, unique);
            }

            // Add the new name and delete the old one
            // NOTE: Currently the new name must be different than old name
            if (oldName != null && this._Names.ContainsKey(oldName))
            {
                // The object registered under the old name moves to the new name, and the
                // reportLink argument is ignored in that case; RemoveName then clears the old key
                // and can lower that base name's counter.
                this._Names[newName] = this._Names[oldName];
                this.RemoveName(oldName);
            }
            else
            {
                this._Names[newName] = reportLink;
            }

            // Track first free number
            int suffixInt;
            string namePrefix = Strip(newName, out suffixInt);

            // Only the new base name's counter is moved forward; the old base name's counter was
            // already adjusted by RemoveName.
            this.LocateNextFreeNumber(namePrefix);
        }

        /// <summary>
        /// Stores a name, adding a number when it is already taken. For example, with "Textbox1"
        /// taken and a counter of 2 for "Textbox", the name "Textbox1" is stored as "Textbox2".
        /// </summary>
        internal string ResolveName(string name, BusinessLayer.Report.IReportLink reportLink)
        {
            string unique = name;

            // Strip off suffix (if any) and store it
            int suffixInt = 0;
            string namePrefix = Strip(name, out suffixInt);

            // Resolve name and store it
            if (this._Names.ContainsKey(name))
            {
                if (!this._FirstFreeNumber.ContainsKey(namePrefix))  // Need this for name like "Textbox" in Cloned reportitem
                    this._FirstFreeNumber[namePrefix] = 1;

                // The number replaces any existing suffix and is not added to it, so "Textbox1"
                // becomes "Textbox2" and not "Textbox12".
                unique = namePrefix + this._FirstFreeNumber[namePrefix];
            }

            this._Names.Add(unique, reportLink);
            // locate next free number
            this.LocateNextFreeNumber(namePrefix);
            return unique;
        }

        /// <summary>
        /// Expects the base name to already have a counter; if it has none, the dictionary lookup
        /// throws for any name that ends in digits.
        /// </summary>
        internal void RemoveName(string elementName)
        {
            if (this._Report == Report.ReportForClone ||
                this._Report == Report.ReportForFactory)
                return;

            // Obtain the numeric component of name
            int suffixInt;
            string namePrefix = Strip(elementName, out suffixInt);

            // check first free number
            if (suffixInt > 0 && this._FirstFreeNumber.ContainsKey(namePrefix) && suffixInt < this._FirstFreeNumber[namePrefix])
                this._FirstFreeNumber[namePrefix] = suffixInt;

            this._Names.Remove(elementName);
        }

        internal string CreateDefaultName(string elementName, BusinessLayer.Report.IReportLink reportLink)
        {
            return CreateDefaultName(elementName, reportLink, true);
        }

        internal string CreateDefaultName(string name, BusinessLayer.Report.IReportLink reportLink, bool isPersistent)
        {
            return CreateDefaultName(name, reportLink, isPersistent, false);
        }

        /// <param name="allowEmptySuffix">Allows default name to have no trailing number if
        /// no other names are used this prefix</param>
        internal string CreateDefaultName(string name, BusinessLayer.Report.IReportLink reportLink, 
            bool isPersistent, bool allowEmptySuffix)
        {
            // When allowEmptySuffix is set, the whole name is used as the base, digits included,
            // and a base name never seen before is returned with no number.
            int suffixInt = 0;
            string namePrefix, suffix;
            if (allowEmptySuffix)
            {
                namePrefix = name;
                suffix = this._FirstFreeNumber.ContainsKey(namePrefix)
                              ? this._FirstFreeNumber[namePrefix].ToString()
                              : string.Empty;
            }
            else
            {
                namePrefix = Strip(name, out suffixInt);
                // With no counter yet, a name without digits gets 1 and a name with digits keeps
                // its own number; for example "Chart" gives "Chart1" and "Chart7" gives "Chart7".
                suffixInt = (suffixInt == 0 ? 1 : suffixInt);
                suffix = this._FirstFreeNumber.ContainsKey(namePrefix)
                              ? this._FirstFreeNumber[namePrefix].ToString()
                              : suffixInt.ToString();
            }

            // Add name
            if (isPersistent)
            {
                // Add throws if the built name is already a key, which can happen when it came
                // from the name's own suffix and not from a counter.
                this._Names.Add(namePrefix + suffix, reportLink);

                // Track first free number
                this.LocateNextFreeNumber(namePrefix);
            }

            return namePrefix + suffix;
        }

        internal List<int> SuffixNumberList(string name)
        {
            return SuffixNumberList(name, this._Names.Keys);
        }
        
        // Algorithm for finding lowest number in sequence of positive integers
        // where the number isn't already taken. list gets sorted.
        internal static int FindFirstFreeNumber(List<int> list)
        {
            list.Sort();

            int firstFreeNumber = 1;
            foreach (int i in list)
            {
                // Numbers below the running candidate are repeats and are skipped; the first gap
                // ends the search.
                if (i > firstFreeNumber)
                    break;

                firstFreeNumber = i + 1;
            }

            return firstFreeNumber;
        }

        /// <summary>
        /// Works only on the given collection and not on this report's counters, so it builds its
        /// own suffix list each time it is called.
        /// </summary>
        internal static string ResolveName(string name, 
            System.Collections.Generic.ICollection<string> names)
        {
            string unique = name;

            // Resolve name and store it
            if (names.Contains(name))
            {
                // determine free number in collection (different than names!)
                List<int> suffixList = SuffixNumberList(name, names);

                int suffixInt = 0;
                string namePrefix = Strip(name, out suffixInt);
                unique = namePrefix + FindFirstFreeNumber(suffixList);
            }
            return unique;
        }

        internal bool IsNameUsed(string name)
        {
            return this._Names.ContainsKey(name);
        }

        /// <summary>
        /// Moves the counter up until the base name plus the number is not taken. It starts at the
        /// current value itself, through the decrement, so a free current value is kept.
        /// </summary>
        private void LocateNextFreeNumber(string namePrefix)
        {
            if (!this._FirstFreeNumber.ContainsKey(namePrefix))
                this._FirstFreeNumber[namePrefix] = 1;

            this._FirstFreeNumber[namePrefix]--;
            string unique;
            do
            {
                this._FirstFreeNumber[namePrefix]++;
                unique = namePrefix + this._FirstFreeNumber[namePrefix];
            } while (this._Names.ContainsKey(unique));
        }

        private static string Strip(string elementName, out int suffixInt)
        {
            suffixInt = 0;
            string namePrefix = elementName;

            // obtain numeric sequence at end of name
            string s = Regex.Match(elementName, @"\d+$").Value;
            if (s != string.Empty)
            {
                namePrefix = elementName.Substring(0, 
                    elementName.Length - s.Length);
                // A run of digits too long for Int32 makes Parse throw OverflowException.
                suffixInt = Int32.Parse(s);
            }

            return namePrefix;
        }

        private static List<int> SuffixNumberList(
            string name, ICollection<string> names)
        {
            // Store all matches
            List<int> list = new List<int>();

            // obtain name prefix
            int suffixInt = 0;
            string namePrefix = Strip(name, out suffixInt);

            foreach (string n in names)
            {
                suffixInt = 0;

                // Check for a match for name prefix
                if (Regex.IsMatch(n, "^" + namePrefix + @"\d+$"))
                {
                    Strip(n, out suffixInt);
                }

                // Add number to list
                if (suffixInt > 0)
                    list.Add(suffixInt);
            }

            return list;
        }

        internal Dictionary<string, BusinessLayer.Report.IReportLink> NamesDictionary
        {
            get { return this._Names; }
        }

    }
}
