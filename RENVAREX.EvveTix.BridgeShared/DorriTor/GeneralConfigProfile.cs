/*
 * A configuration profile whose constructor fixes the content source to GENERAL and the profile
 * type to USER, and which requires a destination folder id and name.
 */
namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    using System.ComponentModel.DataAnnotations;

    public class GeneralConfigProfile : ConfigProfileBase
    {
        [Required]
        public long DestinationFolderId { get; set; }
        [Required]
        public string DestinationFolderName { get; set; }

        public GeneralConfigProfile()
        {
            ContentSourceType = ContentSourceType.GENERAL;
            ProfileType = ProfileType.USER;
        }
    }
}
