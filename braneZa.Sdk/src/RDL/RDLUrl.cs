using System;
using System.Xml;
using System.ComponentModel;

using TorriRa.BusinessLayer.Report;


namespace TorriRa.RDL
{
		/// <summary>
		/// Element to store external URL
		/// </summary>
    public class RDLUrl:IRdlBase,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _Url = string.Empty;

        public RDLUrl(string url)
        {
            _Url = url;
        }

				/// <summary>
				/// URL path
				/// </summary>
        public string Url
        {
            get
            {
                if (!IsStartWith())
                {
                    _Url = "http://" + _Url;
                }
                return _Url;
            }
            set
            {
                _Url = value;
                OnPropertyChanged("Url");
            }
        }

        // Check the url pattern to determine if the url starts with the proper string
        private bool IsStartWith()
        {
            // The comparison is case-sensitive, so an upper-case scheme does not count as a match.
            return (!string.IsNullOrEmpty(_Url) && (_Url.StartsWith("http://") || _Url.StartsWith("https://") ||
                                                   _Url.StartsWith("file://") || _Url.StartsWith("ftp://") ||
                                                   _Url.StartsWith("mailto:") || _Url.StartsWith("news:")));
        }

        public string  GetTag()
        {
            return null;
        }

        public void WriteRdl(XmlTextWriter rdlWriter)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
