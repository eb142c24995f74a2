/*
 * Collects string constants that give shared names to styles, brushes and other style values, so
 * code can refer to them through a constant rather than a literal. Each value is its field name
 * without the Moniker suffix. MaskingGrideTextStyleMoniker is the one exception: its value keeps
 * the suffix and must be matched in full. As const fields, the values are copied at compile time
 * into every assembly that uses them, so changing one means rebuilding those assemblies as well.
 */
namespace Ixtador.Wpf.Styles {
	public class UserInterfaceStyleGuideMonikers {
		public const string FontFamilyMoniker = "FontFamily";

		public const string WindowBackgroundBrushMoniker = "WindowBackgroundBrush";
		public const string DescriptorTextStyleMoniker = "DescriptorTextStyle";

		public const string VariableTextStyleMoniker = "VariableTextStyle";
		public const string MaskingGrideTextStyleMoniker = "MaskingGrideTextStyleMoniker";

		/// <summary>
		/// Names for the container header, its left and right ear sections, and the container's
		/// border, background and header division.
		/// </summary>
		public const string ContainerHeaderStyleMoniker = "ContainerHeaderStyle";
		public const string ContainerEarHeaderStyleMoniker = "ContainerEarHeaderStyle";
		public const string ContainerBackgroundBrushMoniker = "ContainerBackgroundBrush";
		public const string ContainerBorderStyleMoniker = "ContainerBorderStyle";
		public const string ContainerHeaderBackgroundBrushMoniker = "ContainerHeaderBackgroundBrush";
		public const string ContainerHeaderLeftEarBackgroundBrushMoniker = "ContainerHeaderLeftEarBackgroundBrush";
		public const string ContainerHeaderRightEarBackgroundBrushMoniker = "ContainerHeaderRightEarBackgroundBrush";
		public const string ContainerHeaderFontStyleMoniker = "ContainerHeaderFontStyle";
		public const string ContainerHeaderDivisionBrushMoniker = "ContainerHeaderDivisionBrush";

		/// <summary>
		/// Names for the standard combo box, list box, radio-button list and text box styles.
		/// </summary>
		public const string ComboBoxStyleMoniker = "ComboBoxStyle";
		public const string ListBoxStyleMoniker = "ListBoxStyle";
		public const string RadioButtonHorizontalListBoxStyleMoniker = "RadioButtonHorizontalListBoxStyle";
		public const string RadioButtonVerticalListBoxStyleMoniker = "RadioButtonVerticalListBoxStyle";
		public const string TextBoxStyleMoniker = "TextBoxStyle";

		public const string BorderThicknessMoniker = "BorderThickness";

		/// <summary>
		/// Brush names for ear sections, masking tables, and table background, border and disabled
		/// states.
		/// </summary>
		public const string RightEarBrushMoniker = "RightEarBrush";
		public const string LeftEarBrushMoniker = "LeftEarBrush";
		public const string BothEarBrushMoniker = "BothEarBrush";
		public const string RightMaskingTableBrushMoniker = "RightMaskingTableBrush";
		public const string LeftMaskingTableBrushMoniker = "LeftMaskingTableBrush";
		public const string TableBackgroundBrushMoniker = "TableBackgroundBrush";
		public const string TableBorderBrushMoniker = "TableBorderBrush";
		public const string TableDisableBrushMoniker = "TableDisableBrush";

		/// <summary>
		/// Graph colors, mode-button list styles and toolbar brushes follow the same naming
		/// pattern.
		/// </summary>
		public const string GraphBackgroundBrushMoniker = "GraphBackgroundBrush";
		public const string GraphForegroundBrushMoniker = "GraphForegroundBrush";

		public const string ModeButtonHorizontalListBoxBaseStyleMoniker = "ModeButtonHorizontalListBoxBaseStyle";
		public const string ModeButtonHorizontalListBoxStyleMoniker = "ModeButtonHorizontalListBoxStyle";

		public const string ToolbarBackgroundBrushMoniker = "ToolbarBackgroundBrush";
		public const string ToolbarDivisionBrushMoniker = "ToolbarDivisionBrush";
	}
}
