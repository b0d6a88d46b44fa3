using System;
using System.Collections.Generic;
using System.Reflection;

using TorriRa.Logging;
using TorriRa.Common;
using TorriRa.BusinessLayer;

namespace TorriRa.Sdk.Commands
{
    class PropertyChangeCommand
    {
        /// <summary>
        /// Treats two references as equal only when they are the same object, so an equal but
        /// distinct value still counts as a change.
        /// </summary>
        private class ClassTypeComparer<T> : IComparer<T> where T : class
        {
            private ClassTypeComparer()
            {}
            public static readonly ClassTypeComparer<T> Instance = new ClassTypeComparer<T>();

            #region IComparer<T> Members

            public int Compare(T x, T y)
            {
                // Returns 1 for any difference; the result is only used to test for equality,
                // never for ordering.
                return (x != y) ? 1 : 0;
            }

            #endregion
        }

        /// <summary>
        /// Sets a named property by reflection and remembers the previous value so the change can
        /// be undone.
        /// </summary>
        private class PropertyChangeCommandImpl<T> : IUndoableCommand
        {
            /// <summary>
            /// Static per closed generic type, so each T shares one lazily created logger.
            /// </summary>
            private static ILogger s_logger;
            private object _objToChange;                        // object to make changes on
            private string _propertyName;                       // object's property to be changed
            private T _newPropertyValue;                        // new property value given by caller
            private T _oldPropertyValue;                        // old property value lazy loaded on 1st Execute()
            private bool _isExecuted;
            private bool _isFirstTimeExecute = true;            // flag for init step executed
            private PropertyInfo _propertyInfo;                 // reflection info about the property to change (lazy loaded on 1st Execute())
            private IComparer<T> _comparer;                     // comparer for oldPropertyValue and newPropertyValue

            public PropertyChangeCommandImpl(object objToChange, string propertyName, T newPropertyValue)
                    : this(objToChange, propertyName, newPropertyValue, Comparer<T>.Default)
            {}

            public PropertyChangeCommandImpl(object objToChange, string propertyName, T newPropertyValue, IComparer<T> comparer)
            {
                if (objToChange == null)
                {
                    throw new ArgumentNullException("objToChange");
                }

                if (string.IsNullOrEmpty(propertyName))
                {
                    throw new ArgumentNullException("propertyName");
                }

                if (comparer == null)
                {
                    throw new ArgumentNullException("comparer");
                }

                _objToChange = objToChange;
                _propertyName = propertyName;
                _newPropertyValue = newPropertyValue;
                _comparer = comparer;
            }

            #region ICommand Members

            public bool Execute()
            {
                if (_isExecuted)
                {
                    return false;
                }

                // Property lookup and capture of the old value happen only once; after an undo, a
                // second Execute reuses the value captured the first time.
                if (_isFirstTimeExecute)
                {
                    _isFirstTimeExecute = false;
                    _propertyInfo = GetPropertyInfoOnFirstTimeExecute();
                    //  load oldPropertyValue from the object upon 1st execute()
                    if (_propertyInfo != null)
                    {
                        // The old value is read before any change so Unexecute can restore it.
                        _oldPropertyValue = (T)_propertyInfo.GetValue(_objToChange, null);
                    }
                }

                // A missing property makes GetPropertyInfoOnFirstTimeExecute throw, so this branch
                // is reached only if the lookup returns null without throwing.
                if (_propertyInfo == null)
                {
                    return false;
                }

                //  don't assign if there's no important change
                if (_comparer.Compare(_oldPropertyValue, _newPropertyValue) == 0)
                {
                    Logger.Info("Execute() not updating property value because the existing value is the same.");
                    return false;
                }

                try
                {
                    _propertyInfo.SetValue(_objToChange, _newPropertyValue, null);
                    if (Logger.IsInfoEnabled)
                    {
                        Logger.Info("Execute() property " + _propertyName + " is changed from \"" + _oldPropertyValue + "\" to \"" + _newPropertyValue + "\"");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Execute() exception occured when calling SetValue: " + ex.Message);
                    // The original exception is only logged; callers receive a generic message
                    // naming the property.
                    throw CreateUserFriendlyException();
                }
                _isExecuted = true;
                return true;
            }

            #endregion

            #region IUndoableCommand Members

            public bool Unexecute()
            {
                if (!_isExecuted)
                {
                    return false;
                }

                if (_propertyInfo == null)
                {
                    return false;
                }

                try
                {
                    _propertyInfo.SetValue(_objToChange, _oldPropertyValue, null);
                    if (Logger.IsInfoEnabled)
                    {
                        // This message reuses the Execute() prefix even though it is logged from
                        // Unexecute.
                        Logger.Info("Execute() property " + _propertyName + " is changed from \"" + _newPropertyValue + "\" to \"" + _oldPropertyValue + "\"");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Unexecute() exception occured when calling SetValue: " + ex.Message);
                    throw CreateUserFriendlyException();
                }
                _isExecuted = false;
                return true;
            }

            #endregion

            /// <summary>
            /// Requires a public property that can be read and written, whose type accepts T; each
            /// failure is logged and rethrown as a user-facing exception.
            /// </summary>
            private PropertyInfo GetPropertyInfoOnFirstTimeExecute()
            {
                PropertyInfo retPropInfo = null;
                try
                {
                    retPropInfo = _objToChange.GetType().GetProperty(_propertyName);
                    if (retPropInfo == null)
                    {
                        LogErrorOnFirstTimeExecute("failed to match property!");
                        throw CreateUserFriendlyException();
                    }
                    if (!retPropInfo.CanRead)
                    {
                        LogErrorOnFirstTimeExecute("cannot read property!");
                        throw CreateUserFriendlyException();
                    }
                    if (!retPropInfo.CanWrite)
                    {
                        LogErrorOnFirstTimeExecute("cannot write property!");
                        throw CreateUserFriendlyException();
                    }
                    // For example, an object property accepts T=string, but a string property
                    // rejects T=object.
                    if (!retPropInfo.PropertyType.IsAssignableFrom(typeof(T)))
                    {
                        LogErrorOnFirstTimeExecute("property type is not compatible with param!");
                        throw CreateUserFriendlyException();
                    }
                }
                catch (Exception ex)
                {
                    LogErrorOnFirstTimeExecute(ex.Message);
                    throw CreateUserFriendlyException();
                }

                return retPropInfo;
            }

            private void LogErrorOnFirstTimeExecute(string msg)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error("OnFirstTimeExecute() " + msg);
                    Logger.Error("OnFirstTimeExecute() params: " + GenerateLoggingInfoFromParameters());
                }
            }

            private string GenerateLoggingInfoFromParameters()
            {
                return "objToChange's type=" + _objToChange.GetType().ToString() +
                            ", propertyName=" + _propertyName +
                            ", T=" + typeof(T).ToString();
            }

            private Exception CreateUserFriendlyException()
            {
                return new Exception("Failed to update property: " + _propertyName);
            }

            /// <summary>
            /// Lazy initialisation is not synchronised; concurrent first calls may each create a
            /// logger, and the last assignment wins.
            /// </summary>
            private ILogger Logger
            {
                get
                {
                    return s_logger ?? (s_logger = BusinessLayer.SDK.GetLogger(GetType()));
                }
            }
        }

        /// <summary>
        /// Creates a command for changing the value of a class' property. Currently supports only property that is a class.
        /// </summary>
        /// <typeparam name="T">The type of the property to change. Must be a class.</typeparam>
        /// <param name="objToChange">The object whose property will be changed.</param>
        /// <param name="propertyName">The name of the property in objToChange.</param>
        /// <param name="newPropertyValue">The new property value.</param>
        /// <returns>An IUndoableCommand that changes the property specified by the param, when the Execute()
        /// method is called.</returns>
        /// <example>
        ///     For instance, to update Width for a TextBox control in a report, do:
        ///     <code>
        ///     IUndoableCommand pwcmd = PropertyChangeCommand.CreateClassTypePropertyChangeCommand&lt;Unit&gt;(txtbox, "Width", new Unit(newSize));
        ///     </code>
        /// </example>
        public static IUndoableCommand CreateClassTypePropertyChangeCommand<T>(object objToChange, string propertyName, T newPropertyValue) where T : class
        {
            // Class types use reference identity to detect a change rather than
            // Comparer<T>.Default.
            return new PropertyChangeCommandImpl<T>(objToChange, propertyName, newPropertyValue, ClassTypeComparer<T>.Instance);
        }

        /// <summary>
        /// Creates a command for changing the value of a class' property. Currently supports only property that is a value type.
        /// </summary>
        /// <typeparam name="T">The type of the property to change. Must be a value type (numeric/enum types are good candidates).</typeparam>
        /// <param name="objToChange">The object whose property will be changed.</param>
        /// <param name="propertyName">The name of the property in objToChange.</param>
        /// <param name="newPropertyValue">The new property value.</param>
        /// <returns>An IUndoableCommand that changes the property specified by the param, when the Execute()
        /// method is called.</returns>
        /// <example>
        ///     For instance, to update the TextAlign for a TextBox control in a report, do:
        ///     <code>
        ///     IUndoableCommand pwcmd = PropertyChangeCommand.CreateValueTypePropertyChangeCommand&lt;Alignment&gt;(txtbox, "TextAlign", Alignment.Center);
        ///     </code>
        /// </example>
        public static IUndoableCommand CreateValueTypePropertyChangeCommand<T>(object objToChange, string propertyName, T newPropertyValue) where T : struct
        {
            // Value types use Comparer<T>.Default, so a value that compares equal to the current
            // one is not applied.
            return new PropertyChangeCommandImpl<T>(objToChange, propertyName, newPropertyValue);
        }
    }
}
