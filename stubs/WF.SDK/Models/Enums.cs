// Part of the stand-in for the outside fax SDK (WF.SDK).
namespace WF.SDK.Models
{
    /// <summary>
    /// Who may see a contact: the whole account, one product, or the login that owns it. The
    /// values are bits, so a sum of distinct values tells a set of them apart.
    /// </summary>
    public enum ContactVisibility
    {
        Global = 1,
        Public = 2,
        Private = 4
    }

    /// <summary>
    /// What an access-control entry is for.
    /// </summary>
    public enum ACLType
    {
        Account,
        Product
    }

    /// <summary>
    /// Ordered from the lowest level to the highest; callers compare levels with &lt; and &gt;.
    /// </summary>
    public enum UserRoleLevel
    {
        Disabled,
        None,
        User,
        SuperUser,
        Admin
    }

    /// <summary>
    /// None also serves callers as "any type".
    /// </summary>
    public enum ProductType
    {
        None,
        Fax,
        FaxToEmail
    }

    public enum FileFormat
    {
        Tiff,
        Png,
        Pdf
    }

    /// <summary>
    /// Where a document came from.
    /// </summary>
    public enum DocumentSource
    {
        None,
        LocalFileSystem,
        CoverPage,
        TwoPilots
    }

    public enum DocumentStatus
    {
        None,
        Processing,
        Ready,
        Failed
    }

    /// <summary>
    /// The values are those a printer's INI file gives.
    /// </summary>
    public enum PageOrientation
    {
        Portrait = 1,
        Landscape = 2
    }

    /// <summary>
    /// The part of the online application a NavCredential opens.
    /// </summary>
    public enum MainControl
    {
        CoverDesigner,
        FaxConsole,
        ContactConsole
    }
}
