/*
 * Wraps a Dependency for data binding, exposing whether it uses an alternate element instead of
 * its original one and which alternate is selected, and raising PropertyChanged when either
 * changes. A remembered alternate links the two properties: the selector reports and updates it,
 * and the on/off toggle restores it. After Dispose, getters log an error and return a fallback
 * value, and setters log and change nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.SemanticEngine;

namespace TorriRa.UI.Controls
{
    public class DependencyUIWrapper : INotifyPropertyChanged, IDisposable
    {
        #region fields
        /// <summary>
        /// Backing delegate for PropertyChanged; its add and remove accessors are Synchronized, so
        /// subscribing and unsubscribing lock on this instance.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        private Dependency _underlyingSemanticDependency;
        /// <summary>
        /// Alternate to reapply when the toggle is switched on again. It starts as the dependency's
        /// first alternate, so with alternates [A, B] the first switch-on selects A.
        /// </summary>
        private ISemanticElement _lastSelectedAlternateElement;
        private bool _isDisposed = false;
        /// <summary>
        /// Set only at construction and exposed read-only through IsSecondLevel; nothing else in
        /// this class reads it.
        /// </summary>
        private bool _isSecondLevel = false;
        private static Logging.ILogger s_logger;
        #endregion


        #region properties
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _propertyChanged += value;     }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _propertyChanged -= value;  }
        }

        private static Logging.ILogger Logger
        {
            get
            {
                // Creates the logger on first use and reuses it for all instances afterwards.
                return s_logger = s_logger ?? SDK.GetLogger(typeof(DependencyUIWrapper));
            }
        }
        #endregion

        #region ctors
        /// <summary>
        /// The dependency must be non-null, because HasAlternateElements dereferences it here.
        /// </summary>
        public DependencyUIWrapper(Dependency underlyingSemanticDependency, bool isSecondLevel)
        {
            _underlyingSemanticDependency = underlyingSemanticDependency;
            
            // Leaves the remembered alternate null when the alternate list is null or empty, so
            // switching the toggle on does nothing until an alternate is picked through
            // SelectedAlternateElement.
            if(HasAlternateElements)
            {
                _lastSelectedAlternateElement = _underlyingSemanticDependency.AlternateElements[0];
            }

            _isSecondLevel = isSecondLevel;
        }

        /// <summary>
        /// Builds a first-level wrapper.
        /// </summary>
        public DependencyUIWrapper(Dependency underlyingSemanticDependency)
            : this(underlyingSemanticDependency, false)
        {
        }
        #endregion

        #region public properties
        public bool IsSecondLevel { get { return _isSecondLevel; } }
        public Dependency UnderlyingSemanticDependency 
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property UnderlyingSemanticDependency after obj's been disposed");
                    return null;
                }                

                return _underlyingSemanticDependency;
            }
        }
        public bool HasAlternateElements
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property HasAlternateElements after obj's been disposed");
                    return false;
                }

                // A null list and an empty list both count as having no alternates.
                return _underlyingSemanticDependency.AlternateElements != null &&
                    _underlyingSemanticDependency.AlternateElements.Count > 0;
            }
        }
        public string DisplayName
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property DisplayName after obj's been disposed");
                    // Returns a visible placeholder instead of null so that bound text still shows
                    // something.
                    return "-unavailable-";
                }

                return _underlyingSemanticDependency.DisplayName;
            }
        }
        public IEnumerable AlternateElements 
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property AlternateElements after obj's been disposed");
                    return null;
                }

                return _underlyingSemanticDependency.AlternateElements;
            }
        }
        

        public bool IsUsingAlternateElement            
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property IsUsingAlternateElement after obj's been disposed");
                    return false;
                }

                // Compares with the == operator, so the wrapper counts as using an alternate
                // whenever ElementToUse is anything other than OriginalElement.
                return _underlyingSemanticDependency.ElementToUse != _underlyingSemanticDependency.OriginalElement;
            }
            set 
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to set property IsUsingAlternateElement after obj's been disposed");
                    return;
                }

                // Switching on acts only while the original is in use and an alternate is
                // remembered; otherwise nothing changes and no event fires.
                if (value == true)
                {
                    if (_underlyingSemanticDependency.ElementToUse == _underlyingSemanticDependency.OriginalElement &&
                        _lastSelectedAlternateElement != null )
                    {
                        _underlyingSemanticDependency.ElementToUse = _lastSelectedAlternateElement;
                        FirePropertyChanged("IsUsingAlternateElement");
                    }
                }
                else
                {
                    if (_underlyingSemanticDependency.ElementToUse != _underlyingSemanticDependency.OriginalElement)
                    {
                        // Remembers the active alternate before clearing it, so switching back on
                        // restores the same choice.
                        _lastSelectedAlternateElement = _underlyingSemanticDependency.ElementToUse;
                        // Writes null rather than OriginalElement; what ElementToUse reads back
                        // afterwards is up to Dependency.
                        _underlyingSemanticDependency.ElementToUse = null;                        
                        FirePropertyChanged("IsUsingAlternateElement");
                    }
                }
            }
        }

        /// <summary>
        /// While the original is in use, reports the remembered alternate, so a selector still
        /// shows the choice that switching on would apply.
        /// </summary>
        public ISemanticElement SelectedAlternateElement
        {
            get
            {
                if (_isDisposed)
                {
                    Logger.Error("trying to get property SelectedAlternateElement after obj's been disposed");
                    return null;
                }

                if (_underlyingSemanticDependency.ElementToUse == _underlyingSemanticDependency.OriginalElement)
                {
                    return _lastSelectedAlternateElement;
                }
                else
                {
                    return _underlyingSemanticDependency.ElementToUse;
                }
            }
            set 
            { 
                if (_isDisposed)
                {
                    Logger.Error("trying to set property SelectedAlternateElement after obj's been disposed");
                    return;
                }

                // While the original is in use, a non-null pick is both remembered and applied, so
                // both properties are announced. A null pick is ignored.
                if (_underlyingSemanticDependency.ElementToUse == _underlyingSemanticDependency.OriginalElement)
                {
                    if (value != null)
                    {
                        _lastSelectedAlternateElement = value;
                        _underlyingSemanticDependency.ElementToUse = value;
                        FirePropertyChanged("SelectedAlternateElement");
                        FirePropertyChanged("IsUsingAlternateElement");
                    }
                }
                else
                {
                    // Already using an alternate: a null pick falls back to the original and keeps
                    // the active alternate remembered. Any other different value replaces it and
                    // is remembered, and only SelectedAlternateElement is announced.
                    if (value == null)
                    {
                        // Goes through the toggle's setter, which saves the active alternate and
                        // raises the IsUsingAlternateElement notification itself.
                        IsUsingAlternateElement = false;
                        FirePropertyChanged("SelectedAlternateElement");
                    }
                    else if (value != _underlyingSemanticDependency.ElementToUse)
                    {
                        _lastSelectedAlternateElement = value;
                        _underlyingSemanticDependency.ElementToUse = value;                       
                        FirePropertyChanged("SelectedAlternateElement");
                    }                    
                }
            }
        }
        #endregion

        #region private implementation
        /// <summary>
        /// Runs the shared cleanup and tells the garbage collector no finalizer work remains.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Later calls have no effect. The reference is dropped only for managed disposal, but the
        /// disposed flag is set in both cases, so every property guard applies from then on.
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (!_isDisposed)
            {
                if (disposeManagedResources)
                    _underlyingSemanticDependency = null;

                _isDisposed = true;
            }						
        }

        /// <summary>
        /// Does nothing when there are no subscribers; otherwise passes this wrapper as the sender
        /// along with the changed property's name.
        /// </summary>
        private void FirePropertyChanged(string propertyName)
        {
            if (null != _propertyChanged)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
