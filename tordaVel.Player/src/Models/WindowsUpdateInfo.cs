using System;
using System.Linq;
using tordaVel.API.Models;

namespace tordaVel.Player.Models
{
    /// <summary>
    /// Contains platform-specific information about an update.
    /// </summary>
    public class WindowsUpdateInfo : IUpdateInfo
    {
        /// <summary>
        /// Wraps the API update info. Both properties read straight through to it, so a null model
        /// makes them throw.
        /// </summary>
        public WindowsUpdateInfo(WindowsPlayerUpdateInfo apiModel)
        {
            APIModel = apiModel;
        }


        /// <summary>
        /// API model.
        /// </summary>
        public WindowsPlayerUpdateInfo APIModel { get; }


        /// <summary>
        /// Indicates whether or not the accompanying version is mandatory.
        /// </summary>
        public bool IsMandatory => APIModel.IsMandatory;


        /// <summary>
        /// A well formed URL to download the accompanying version of the App from.
        /// Depending on the compile options and platform this may be an Apple App
        /// Store or Google Play Store link, direct link to an .exe installer or some
        /// equivalent.
        /// </summary>
        public Uri DownloadURL => APIModel.DownloadURL;
    }
}
