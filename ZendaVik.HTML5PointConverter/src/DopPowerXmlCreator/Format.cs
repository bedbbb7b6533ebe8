namespace ZendaVik.DopPowerXmlCreator
{
    /// <summary>
    /// Character format of a text field. Two formats are equal when all their values are.
    /// </summary>
    public class Format
    {
        /// <summary>Font size in pixels.</summary>
        public float Size { get; set; }

        /// <summary>Text color as "#BBGGRR".</summary>
        public string Color { get; set; } = "#000000";

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public bool StrikeThrough { get; set; }

        /// <summary>Font name.</summary>
        public string Font { get; set; }

        /// <summary>Text shadow; null for none.</summary>
        public Shadow Shadow { get; set; }

        public static bool operator ==(Format a, Format b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(Format a, Format b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            Format other = obj as Format;
            return !ReferenceEquals(other, null) && Size == other.Size && Color == other.Color &&
                   Bold == other.Bold && Italic == other.Italic && Underline == other.Underline &&
                   StrikeThrough == other.StrikeThrough && Font == other.Font && Equals(Shadow, other.Shadow);
        }

        public override int GetHashCode()
        {
            return (Font + Color + Size).GetHashCode();
        }
    }

    /// <summary>
    /// Text shadow of a format. Two shadows are equal when all their values are.
    /// </summary>
    public class Shadow
    {
        public float OffsetX { get; set; }

        public float OffsetY { get; set; }

        public float Blur { get; set; }

        /// <summary>Shadow color as "#BBGGRR".</summary>
        public string Color { get; set; } = "#000000";

        public override bool Equals(object obj)
        {
            Shadow other = obj as Shadow;
            return other != null && OffsetX == other.OffsetX && OffsetY == other.OffsetY && Blur == other.Blur &&
                   Color == other.Color;
        }

        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }
    }
}
