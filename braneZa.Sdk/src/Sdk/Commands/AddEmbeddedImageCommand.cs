/*
 * Adds one embedded image to a report as an undoable step. Execute creates the report's image
 * collection when it is missing, adds the image and keeps the instance that Add returns. Unexecute
 * removes that kept instance, so Execute must run first.
 */
#region

using System.Collections.Generic;

using TorriRa.BusinessLayer;
using TorriRa.RDL;

#endregion

namespace TorriRa.Sdk.Commands {
    class AddEmbeddedImageCommand : IUndoableCommand {

        #region Methods and Properties

        public bool Unexecute() {
            if (this._report.EmbeddedImages != null) {
                this._report.EmbeddedImages.Remove(this._imageAfterAdd);
            }
            return true;
        }

        public bool Execute() {
            if (this._report.EmbeddedImages == null) {
                this._report.EmbeddedImages = new EmbeddedImages(this._report, null);
            }
            // The returned instance, not the one passed in, is what Unexecute later removes.
            this._imageAfterAdd = this._report.EmbeddedImages.Add(this._embeddedImage);
            return true;
        }

        /// <summary>
        /// Null until Execute has run.
        /// </summary>
        public EmbeddedImage ImageAfterAdd {
            get {
                return this._imageAfterAdd;
            }
        }
        #endregion

        #region class variables
        private readonly Report _report;
        private EmbeddedImage _embeddedImage = null;
        private EmbeddedImage _imageAfterAdd = null;
        #endregion

        #region Constructors and Destructors

        public AddEmbeddedImageCommand(Report report, EmbeddedImage embeddedImage) {
            this._report = report;
            this._embeddedImage = embeddedImage;
        }
        #endregion

    }
}
