/*
 * Declares enumerations for connection mode, transfer type, server platform and file-or-directory
 * kind, with no behavior.
 */
namespace DorsaBex.IMan.FTP
{
    internal enum FtpMode
    {
        Passive,
        Active,
    }

    public enum FtpTransferType
    {
        Binary,
        ASCII,
    }

    public enum FtpServerType
    {
        Unix,
        Windows,
        Unknown,
    }

    public enum FtpFileType
    {
        File,
        Directory,
    }
}
