namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Format strings the program fills in itself.
    /// </summary>
    public static class PhoebeGlobalInfoStr
    {
        /// <summary>
        /// The photo count shown on the basket; {0} is the count.
        /// </summary>
        public const string strPhotoBasketContent_NumOfPhoto = "{0}";
    }
}
