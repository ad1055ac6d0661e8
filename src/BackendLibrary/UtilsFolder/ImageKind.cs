namespace BackendLibrary.UtilsFolder
{
	/// <summary>Where an image is shown; it decides the size requested from the image server.</summary>
	public enum ImageKind
	{
		Preview,
		SpecialCard,
		StartPresentPreview,
		LoyaltyCardPreview,
		Card,
		ParentSectionHeader,
		ChildSectionHeader,
		ChildSectionArrow,
		MenuCategory,
		MenuItemPreview,
		MenuItemBig
	}
}
