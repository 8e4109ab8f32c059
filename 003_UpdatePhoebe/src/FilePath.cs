namespace UpdatePhoebe
{
    /// <summary>
    /// The installed, backup and downloaded locations of one updated file.
    /// </summary>
    internal struct FilePath
    {
        public string LocalFilePath;
        public string BackupFilePath;
        public string UpdateFilePath;
        //Exist in Local true, and doesn't exist in local false.
        public bool LocalExsit;
    }
}
