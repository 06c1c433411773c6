namespace WINDLDR
{
    /// <summary>
    /// The controller of the models that are not edited from a panel editor, and the base of the
    /// FT2A Touch and FT1J ones.
    /// </summary>
    public class LDRMainController : MainController
    {
    }

    public class LDRFT2ATouchMainController : LDRMainController
    {
        /// <summary>
        /// Opens and compiles the panel editor's project.cod; false when it has compile errors.
        /// </summary>
        public bool DownloadWindlDRProjectForFTxJ(string projectCodPath)
        {
            return Download(projectCodPath);
        }
    }

    public class LDRFT1JMainController : LDRFT2ATouchMainController
    {
    }

    public class LDRHGxGMainController : MainController
    {
        /// <summary>
        /// Opens and compiles the panel editor's project.cod; false when it has compile errors.
        /// </summary>
        public bool DownloadWindlDRProjectForHGxG_V(string projectCodPath)
        {
            return Download(projectCodPath);
        }

        public bool SaveProjectForNV4(string fileName)
        {
            return SaveProject(fileName);
        }
    }
}
