/*
 * Holds the foreground and background halves of a fill style, each as a visibility flag, a
 * ColorModel and a FillPatternModel, and serializes them as six named entries. GetObjectData
 * writes the keys and the protected constructor reads the same keys back, so the two lists must
 * change together. A renamed or missing key makes deserialization of existing data fail. The
 * nested color and pattern values go through their own serialization, so a restored fill pattern
 * carries only its name.
 */
using System.Windows;
using RevitCommon;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace RevitCommon
{
    [Serializable]
    public class FillStyleModel : ISerializable
    {
        /// <summary>
        /// Defaults to false, as does the background flag, so a freshly constructed style shows
        /// neither layer until the flags are set.
        /// </summary>
        bool isForegroundVisibled;
        ColorModel foregroundColor;
        FillPatternModel foregroundFillPattern;
        bool isBackgroundVisibled;
        ColorModel backgroundColor;
        FillPatternModel backgroundFillPattern;


        public FillStyleModel()
        {

        }

        #region Properties
        public bool ForegroundVisible
        {
            get { return isForegroundVisibled; }
            set { isForegroundVisibled = value; }
        }

        public ColorModel ForegroundColor
        {
            get { return foregroundColor; }
            set { foregroundColor = value; }
        }

        public FillPatternModel ForegroundFillPattern
        {
            get { return foregroundFillPattern; }
            set { foregroundFillPattern = value; }
        }

        public bool BackgroundVisible
        {
            get { return isBackgroundVisibled; }
            set { isBackgroundVisibled = value; }
        }

        public ColorModel BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public FillPatternModel BackgroundFillPattern
        {
            get { return backgroundFillPattern; }
            set { backgroundFillPattern = value; }
        }
        #endregion Properties


        #region Override ISerialization
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ForegroundVisible", this.ForegroundVisible);
            // Null color or pattern values are accepted here and come back as null from GetValue
            // in the deserialization constructor.
            info.AddValue("ForegroundColor", this.ForegroundColor);
            info.AddValue("ForegroundFillPattern", this.ForegroundFillPattern);

            info.AddValue("BackgroundVisible", this.BackgroundVisible);
            info.AddValue("BackgroundColor", this.BackgroundColor);
            info.AddValue("BackgroundFillPattern", this.BackgroundFillPattern);
        }

        protected FillStyleModel(SerializationInfo info, StreamingContext context)
        {
            this.ForegroundVisible = info.GetBoolean("ForegroundVisible");
            // GetValue is given the target type, and the explicit cast then yields the typed
            // model, or null when null was stored.
            this.ForegroundColor = (ColorModel)info.GetValue("ForegroundColor", typeof(ColorModel));
            this.ForegroundFillPattern = (FillPatternModel)info.GetValue("ForegroundFillPattern", typeof(FillPatternModel));

            this.BackgroundVisible = info.GetBoolean("BackgroundVisible");
            this.BackgroundColor = (ColorModel)info.GetValue("BackgroundColor", typeof(ColorModel));
            this.BackgroundFillPattern = (FillPatternModel)info.GetValue("BackgroundFillPattern", typeof(FillPatternModel));
        }
        #endregion Override ISerialization



    }
}
