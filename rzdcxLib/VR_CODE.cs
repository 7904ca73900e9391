/*
 * Declares an enumeration for COM interop. Its members take implicit values from zero upward in
 * declaration order, so each value depends only on the member's position.
 */
namespace rzdcxLib {

    /// <summary>
    /// TypeIdentifier makes this enum type-equivalent to the COM library's type with this GUID and
    /// name, so its numeric values must keep matching that type's.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("17065994-85b5-4d8d-adc5-8402d27ee5c8", "rzdcxLib.VR_CODE")]
    public enum VR_CODE {
        VR_CODE_AE,
        VR_CODE_AS,
        VR_CODE_AT,
        VR_CODE_CS,
        VR_CODE_DA,
        VR_CODE_DS,
        VR_CODE_DT,
        VR_CODE_FL,
        VR_CODE_FD,
        VR_CODE_IS,
        VR_CODE_LO,
        VR_CODE_LONGTEXT,
        VR_CODE_OB,
        VR_CODE_OF,
        VR_CODE_OW,
        VR_CODE_PN,
        VR_CODE_SH,
        VR_CODE_SL,
        VR_CODE_SQ,
        VR_CODE_SS,
        VR_CODE_ST,
        VR_CODE_TM,
        VR_CODE_UI,
        VR_CODE_UL,
        VR_CODE_US,
        VR_CODE_UT,
        VR_CODE_ox,
        VR_CODE_xs,
        VR_CODE_lt,
        VR_CODE_na,
        VR_CODE_up,
        VR_CODE_item,
        VR_CODE_metainfo,
        VR_CODE_dataset,
        VR_CODE_fileFormat,
        VR_CODE_dicomDir,
        VR_CODE_dirRecord,
        VR_CODE_pixelSQ,
        VR_CODE_pixelItem,
        VR_CODE_UNKNOWN,
        VR_CODE_UN,
        VR_CODE_PixelData,
        VR_CODE_OverlayData,
        /// <summary>
        /// This is the last member, with value 43. Appending members leaves earlier values
        /// unchanged, but inserting or reordering them shifts the values.
        /// </summary>
        VR_CODE_UNKNOWN2B,
    }
}
