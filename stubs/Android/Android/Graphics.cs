// Stands in for Android.Graphics.Color: a parsed colour, passed as its int value.
namespace Android.Graphics
{
    public struct Color
    {
        private readonly int m_Argb;

        private Color(int argb)
        {
            m_Argb = argb;
        }

        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            var argb = System.Convert.ToUInt32(hex, 16);
            return new Color(unchecked((int)(hex.Length == 6 ? argb | 0xFF000000 : argb)));
        }

        public static implicit operator int(Color color) => color.m_Argb;
    }
}
