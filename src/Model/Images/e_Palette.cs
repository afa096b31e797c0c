namespace WeldaTix.Model.Images
{
    enum e_Palette
    {
        PALETTE_BLACK,					///< Black
        PALETTE_RAINBOW,                ///< Rainbow
        PALETTE_STEEL,					///< Steel
        PALETTE_RAINBOW2,				///< Rainbow2
        PALETTE_RAINBOW3,				///< Rainbow3
        PALETTE_HOT_AND_COLD,			///< Hot And Cold
        PALETTE_FIRE,					///< Fire
        PALETTE_BLACKFUSION,			///< BlackFusion
        /// <summary>
        /// Counts the palettes above; new palettes go before it so the count stays right.
        /// </summary>
        NB_PALETTE_DEFINED				///< Nb Palette defined
    }

}
