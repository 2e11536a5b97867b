// Stand-in for the host's Autodesk.Revit.DB.Color (RevitAPI): an RGB colour, or the invalid colour.
namespace Autodesk.Revit.DB
{
    public class Color : APIObject
    {
        private readonly byte red;
        private readonly byte green;
        private readonly byte blue;

        public Color(byte red, byte green, byte blue)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            IsValid = true;
        }

        private Color()
        {
        }

        public static Color InvalidColorValue
        {
            get { return new Color(); }
        }

        public bool IsValid { get; }

        public byte Red
        {
            get { return Valid(red); }
        }

        public byte Green
        {
            get { return Valid(green); }
        }

        public byte Blue
        {
            get { return Valid(blue); }
        }

        private byte Valid(byte value)
        {
            if (!IsValid)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The color is not valid.");
            }
            return value;
        }
    }
}
