/*
 * Wraps an API license record; the device ID and display name come from its optional device and
 * are null when there is no device.
 */
namespace tordaVel.Player.Models
{
    public class License : APIBackedModel<License, tordaVel.API.Models.License>
    {
        public int ID => APIModel.ID;        

        public string UDID => APIModel.Device?.UDID;

        public string DisplayName => APIModel.Device?.Name;

        public int? StoreID => APIModel.StoreID;

        public License(tordaVel.API.Models.License apiModel) : base(apiModel)
        {
        }		
    }
}
