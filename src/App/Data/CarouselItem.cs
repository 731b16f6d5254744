namespace App.Data
{
    /// <summary>
    /// A carousel: comma-separated slide names and the text key of its start button (empty for no
    /// button).
    /// </summary>
    public class CarouselItem
    {
        public CarouselType Type;
        public string Slides;
        public string ButtonText;
        public bool ShowPageNumber;
        public bool IsCycled;
    }
}
