/*
 * Holds the sub parts of a chart (area, title, legend, plot area, axes, grid lines, series and
 * data labels) in one ordered list, with side indexes kept in step with it. A flag map records
 * which types are present. Single-instance types may appear at most once, while series and data
 * labels may repeat and are also kept in typed lists so they can be looked up by chart series. The
 * add and remove paths update the main list, the typed lists and the flag map together. Removing a
 * series also removes the data label tied to the same chart series, and Clear resets everything
 * and re-seeds the map.
 */
namespace TorriRa.UI {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using TorriRa.RDL;

    public class ChartSubPartCollection : ICollection<IChartSubPart>, System.Collections.ICollection {
         
        #region Implemention Variables
        /// <summary>
        /// Main store in insertion order; enumeration, the indexer, Count, Contains and Sort all
        /// work on this list.
        /// </summary>
        private List<IChartSubPart> _ImplCollection = new List<IChartSubPart>();
        /// <summary>
        /// One entry per sub-part type, seeded false by Initalize. For Series and DataLabel the
        /// flag means at least one of that kind is present. The indexer throws KeyNotFoundException
        /// for a key that was never seeded.
        /// </summary>
        private IDictionary<ChartSubPart.ChartSubPartType, bool> _SubPartExistsMap = new Dictionary<ChartSubPart.ChartSubPartType, bool>();
        /// <summary>
        /// Series sub parts, which are also held in _ImplCollection; searched by FindSeries and
        /// used to tell when the last series is gone.
        /// </summary>
        private IList<ChartSeriesSubPart> _SeriesSubPart = new List<ChartSeriesSubPart>();
        /// <summary>
        /// Data-label sub parts, also held in _ImplCollection; searched by FindSeriesDataLabel by
        /// chart series.
        /// </summary>
        private IList<ChartSeriesDataLabelSubPart> _SeriesDataLabelSubPart = new List<ChartSeriesDataLabelSubPart>();
        #endregion

        #region C'Tors
        public ChartSubPartCollection() {
            Initalize();
        }
        #endregion

        #region Misc Private Functions
        /// <summary>
        /// Seeds the known types as absent. Dictionary.Add throws on a duplicate key, so the map
        /// must be emptied before this runs again, as Clear does.
        /// </summary>
        private void Initalize() {
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.ChartArea, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.ChartTitle, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.Legend, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.PlotArea, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.Series, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.DataLabel, false);

            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.XAxis, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.XAxisMajorGridLines, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.XAxisMinorGridLines, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.XAxisTitle, false);

            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.YAxis, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.YAxisMajorGridLines, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.YAxisMinorGridLines, false);
            this._SubPartExistsMap.Add(ChartSubPart.ChartSubPartType.YAxisTitle, false);

        }
        #endregion

        #region ICollection<IChartSubPart> Members
        public bool IsSynchronized {
            get {
                return false;
            }
        }
        public object SyncRoot {
            get { return this; }
        }

        /// <summary>
        /// The non-generic CopyTo casts the array to IChartSubPart[], so an array with another
        /// element type throws InvalidCastException.
        /// </summary>
        public void CopyTo(Array array, int index) {
            this._ImplCollection.CopyTo((IChartSubPart[])array, index);
        }

        public int Count {
            get { return this._ImplCollection.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Series and DataLabel items must be the concrete subclasses and are appended to their
        /// typed list with no duplicate check. Any other type is rejected if its flag is already
        /// set; e.g. adding a second Legend throws ArgumentException. Every accepted item goes into
        /// the main list and sets its type flag to true.
        /// </summary>
        public void Add(IChartSubPart item) {
            if(item.SubPartType == ChartSubPart.ChartSubPartType.Series) {
                ChartSeriesSubPart seriesSubPart = item as ChartSeriesSubPart;
                if(seriesSubPart == null) {
                    throw new System.ArgumentException("The series sub part is not of the right type.");
                } else {
                    this._SeriesSubPart.Add(seriesSubPart);
                }
            } else if(item.SubPartType == ChartSubPart.ChartSubPartType.DataLabel) {
                ChartSeriesDataLabelSubPart seriesDataLabelSubPart = item as ChartSeriesDataLabelSubPart;
                if(seriesDataLabelSubPart == null) {
                    throw new System.ArgumentException("The series data label sub part is not of the right type.");
                } else {
                    this._SeriesDataLabelSubPart.Add(seriesDataLabelSubPart);
                }
            } else {
                if(this.IsSubPartTypeExists(item.SubPartType)) {
                    throw new System.ArgumentException(item.SubPartType.ToString() + " is already in the collection");
                }
            }

            this._ImplCollection.Add(item);

            this._SubPartExistsMap[item.SubPartType] = true;

        }

        /// <summary>
        /// The map is cleared and re-seeded rather than reset in place, because Initalize uses Add.
        /// </summary>
        public void Clear() {
            this._SeriesSubPart.Clear();
            this._SeriesDataLabelSubPart.Clear();
            this._ImplCollection.Clear();
            this._SubPartExistsMap.Clear();

            this.Initalize();
        }

        public bool Contains(IChartSubPart item) {
            return this._ImplCollection.Contains(item);
        }

        public void CopyTo(IChartSubPart[] array, int arrayIndex) {
            this._ImplCollection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns false and changes nothing if the item is not in the main list. For a series, the
        /// flag drops to false only when the last series goes; a data label likewise clears its
        /// flag only when it is the last label.
        /// </summary>
        public bool Remove(IChartSubPart item) {
            if(this.Contains(item)) {
                if(item.SubPartType != ChartSubPart.ChartSubPartType.Series && item.SubPartType != ChartSubPart.ChartSubPartType.DataLabel) {
                    _SubPartExistsMap[item.SubPartType] = false;
                } else if(item.SubPartType == ChartSubPart.ChartSubPartType.Series) {
                    ChartSeriesSubPart seriesSubPart = item as ChartSeriesSubPart;
                    if(seriesSubPart == null) {
                        throw new System.ArgumentException("The series sub part is not of the right type.");
                    } else {
                        this._SeriesSubPart.Remove(seriesSubPart);
                        if(this._SeriesSubPart.Count == 0) {
                            _SubPartExistsMap[seriesSubPart.SubPartType] = false;
                        }
                        // Cascades to the data label bound to this series' ChartSeries, so the
                        // label does not outlive its series.
                        this.RemoveSeriesDataLabel(seriesSubPart.ChartSeries);
                    }
                } else if(item.SubPartType == ChartSubPart.ChartSubPartType.DataLabel) {
                    ChartSeriesDataLabelSubPart seriesDataLabelSubPart = item as ChartSeriesDataLabelSubPart;
                    if(seriesDataLabelSubPart == null) {
                        throw new System.ArgumentException("The series data label sub part is not of the right type.");
                    } else {
                        this._SeriesDataLabelSubPart.Remove(seriesDataLabelSubPart);
                        if(this._SeriesDataLabelSubPart.Count == 0) {
                            _SubPartExistsMap[seriesDataLabelSubPart.SubPartType] = false;
                        }
                    }
                }

                // The main list is updated last, after the side indexes and flags.
                return this._ImplCollection.Remove(item);
            }

            return false;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return this._ImplCollection.GetEnumerator();
        }

        public IEnumerator<IChartSubPart> GetEnumerator() {
            return this._ImplCollection.GetEnumerator();
        }


        #endregion

        #region Public Methods
        public IChartSubPart this[int index] {
            get { return this._ImplCollection[index]; }
        }

        /// <summary>
        /// Builds a plain ChartSubPart for single-instance types only, because series and data
        /// labels need a ChartSeries and go through AddSeries or AddSeriesDataLabel. Adding a type
        /// that is already present throws from Add.
        /// </summary>
        public IChartSubPart Add(ChartSubPart.ChartSubPartType chartSubPartType, TorriRa.RDL.Style rdlStyle) {
            if(chartSubPartType == ChartSubPart.ChartSubPartType.Series) {
                throw new System.NotSupportedException(
                    "Not supproting creating series sub part with Add. Use AddSeriesSubPart instead.");
            }

            if(chartSubPartType == ChartSubPart.ChartSubPartType.DataLabel) {
                throw new System.NotSupportedException(
                    "Not supproting creating series data label sub part with Add. Use AddSeriesDataLabelSubPart instead.");
            }

            ChartSubPart chartSubPart = new ChartSubPart(chartSubPartType, rdlStyle);
            this.Add(chartSubPart);
            return chartSubPart;
        }

        public ChartSeriesSubPart AddSeries(TorriRa.RDL.ChartSeries rdlChartSeries) {
            ChartSeriesSubPart series = new ChartSeriesSubPart(ChartSubPart.ChartSubPartType.Series, rdlChartSeries);

            this.Add(series);

            return series;
        }

        /// <summary>
        /// A data label can be attached only to a series already in the collection, found by
        /// comparing ChartSeries with ==. A second label for the same series is accepted; lookups
        /// by ChartSeries then return the one added first.
        /// </summary>
        public ChartSeriesDataLabelSubPart AddSeriesDataLabel(TorriRa.RDL.ChartSeries rdlChartSeries) {

            ChartSeriesSubPart series = this.FindSeries(rdlChartSeries);
            if(series == null) {
                throw new System.ArgumentException(
                    "Couldn't add the data label for the series because the series do not exist");
            }

            ChartSeriesDataLabelSubPart seriesDataLabel = new ChartSeriesDataLabelSubPart(series);

            this.Add(seriesDataLabel);

            return seriesDataLabel;
        }

        /// <summary>
        /// Returns the first item of the type in main-list order, or null. For Series this is the
        /// earliest series in that list, which Sort can reorder.
        /// </summary>
        public IChartSubPart Find(ChartSubPart.ChartSubPartType chartSubPartType) {
            foreach(ChartSubPart item in this._ImplCollection) {
                if(item.SubPartType == chartSubPartType) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches only the series list by SeriesNum, returning the first match or null.
        /// </summary>
        public IChartSubPart FindSeries(int seriesNumber) {
            foreach(ChartSeriesSubPart item in this._SeriesSubPart) {
                if(item.SubPartType == ChartSubPart.ChartSubPartType.Series && item.SeriesNum == seriesNumber) {
                    return item;
                }
            }

            return null;
        }

        public ChartSeriesSubPart FindSeries(TorriRa.RDL.ChartSeries rdlChartSeries) {
            foreach(ChartSeriesSubPart item in this._SeriesSubPart) {
                if(item.ChartSeries == rdlChartSeries) {
                    return item;
                }
            }

            return null;
        }

        public ChartSeriesDataLabelSubPart FindSeriesDataLabel(TorriRa.RDL.ChartSeries rdlChartSeries) {
            foreach(ChartSeriesDataLabelSubPart item in this._SeriesDataLabelSubPart) {
                if(item.ChartSeries == rdlChartSeries) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes only the first item that Find returns. With three series, this drops one and
        /// leaves two, so the Series flag stays true. A removed series also takes its data label
        /// with it.
        /// </summary>
        public bool Remove(ChartSubPart.ChartSubPartType chartSubPartType) {
            ChartSubPart foundSubPart = this.Find(chartSubPartType) as ChartSubPart;
            if(foundSubPart != null) {
                if(foundSubPart.SubPartType == ChartSubPart.ChartSubPartType.Series) {
                    ChartSeriesSubPart series = foundSubPart as ChartSeriesSubPart;
                    this._SeriesSubPart.Remove(series);

                    if(this._SeriesSubPart.Count == 0) {
                        this._SubPartExistsMap[foundSubPart.SubPartType] = false;
                    }
                    this.RemoveSeriesDataLabel(series.ChartSeries);
                } else if(foundSubPart.SubPartType == ChartSubPart.ChartSubPartType.DataLabel) {
                    this._SeriesDataLabelSubPart.Remove(foundSubPart as ChartSeriesDataLabelSubPart);
                    if(this._SeriesDataLabelSubPart.Count == 0) {
                        this._SubPartExistsMap[foundSubPart.SubPartType] = false;
                    }
                } else {
                    this._SubPartExistsMap[foundSubPart.SubPartType] = false;
                }

                return this._ImplCollection.Remove(foundSubPart);
            }

            return false;
        }

        /// <summary>
        /// Works like Remove for a series, but picks the series by number; returns false when no
        /// series has that number.
        /// </summary>
        public bool RemoveSeries(int seriesNumber) {
            ChartSubPart foundSubPart = this.FindSeries(seriesNumber) as ChartSubPart;
            if(foundSubPart != null) {
                if(foundSubPart.SubPartType == ChartSubPart.ChartSubPartType.Series) {
                    ChartSeriesSubPart series = foundSubPart as ChartSeriesSubPart;
                    this._SeriesSubPart.Remove(series);
                    this.RemoveSeriesDataLabel(series.ChartSeries);

                    if(this._SeriesSubPart.Count == 0) {
                        this._SubPartExistsMap[foundSubPart.SubPartType] = false;
                    }
                }

                return this._ImplCollection.Remove(foundSubPart);
            }

            return false;
        }

        /// <summary>
        /// Returns false when no label is bound to the series. That lets the series removal paths
        /// call it whether or not a label exists.
        /// </summary>
        public bool RemoveSeriesDataLabel(TorriRa.RDL.ChartSeries rdlChartSeries) {
            ChartSeriesDataLabelSubPart seriesDataLabelSubPart = this.FindSeriesDataLabel(rdlChartSeries);

            if(seriesDataLabelSubPart != null) {
                this._SeriesDataLabelSubPart.Remove(seriesDataLabelSubPart);
                if(this._SeriesDataLabelSubPart.Count == 0) {
                    this._SubPartExistsMap[seriesDataLabelSubPart.SubPartType] = false;
                }
                
                return this._ImplCollection.Remove(seriesDataLabelSubPart);
            }

            return false;
        }

        /// <summary>
        /// Reorders only the main list, by the "DisplayName" member through GenericComparer. The
        /// typed lists keep insertion order, so FindSeries and FindSeriesDataLabel are unaffected.
        /// </summary>
        public void Sort(bool ascending) {
            if(ascending) {
                _ImplCollection.Sort(new GenericComparer<IChartSubPart>("DisplayName",
                    GenericComparer<IChartSubPart>.SortOrder.Ascending));
            } else {
                _ImplCollection.Sort(new GenericComparer<IChartSubPart>("DisplayName",
                    GenericComparer<IChartSubPart>.SortOrder.Descending)); 
            }
        }

        /// <summary>
        /// Reads the flag map directly, so a type that Initalize did not seed throws
        /// KeyNotFoundException.
        /// </summary>
        public bool IsSubPartTypeExists(ChartSubPart.ChartSubPartType chartSubPartType) {
            return this._SubPartExistsMap[chartSubPartType];
        }

        #endregion
    }
}
