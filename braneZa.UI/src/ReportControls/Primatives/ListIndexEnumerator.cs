/*
 * Walks an IList by index, reading the list live at each step, so items added or removed during
 * enumeration change what is visited.
 */
using System.Collections.Generic;
using System.Collections;

namespace TorriRa.UI.ReportControls.Primatives
{
    internal class ListIndexEnumerator<T> : IEnumerator<T>
    {
        private readonly IList<T> _Parent;
        private int _currIdx;

        public ListIndexEnumerator(IList<T> list)
        {
            _Parent = list;
            // Starting at -1 means the first MoveNext moves to index 0; Current is only meaningful
            // after MoveNext has returned true.
            Reset();
        }

        public T Current
        {
            get { return _Parent[_currIdx]; }
        }

        public void Dispose()
        {
        }

        object IEnumerator.Current
        {
            get { return _Parent[_currIdx]; }
        }

        /// <summary>
        /// For a list of 3 items, successive calls move to indexes 0, 1 and 2 and return true, then
        /// move to 3 and return false.
        /// </summary>
        public bool MoveNext()
        {
            _currIdx++;
            return _currIdx < _Parent.Count;
        }

        public void Reset()
        {
            _currIdx = -1;
        }
    }
}
