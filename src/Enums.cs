namespace SELVILOR.Printer
{
    /// <summary>
    /// The windows that AppState finds by name.
    /// </summary>
    public enum FormName
    {
        Main,
        Fax,
        ContactSearch,
        Debug,
        Settings,
        Update
    }

    /// <summary>
    /// How the print driver hands a printed job to the program.
    /// </summary>
    public enum VPDMessageType
    {
        WmCopyData,
        NamedPipes
    }

    public enum ViewMode
    {
        None,
        Simple
    }

    public enum ContactFilter
    {
        All,
        Global,
        Public,
        Private
    }

    /// <summary>
    /// Branding labels. Names are lower case, as the resource names that WhitelabelHelper builds
    /// from them.
    /// </summary>
    public enum Whitelabel
    {
        allania,
        ralvirix,
        prirenia
    }
}
