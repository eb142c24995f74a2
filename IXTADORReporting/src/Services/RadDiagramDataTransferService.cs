using ValbeLia.BrisaLor.Views;
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.BrisaLor.Services
{
   /// <summary>
   /// Extends the data transfer service for the Report Designer and Manual Print Request Pagination designer to account for the unique view models used in the IXTADOR Reporting implementation of Telerik's RadDiagram control.
   /// </summary>
   public class RadDiagramDataTransferService : DataTransferService
   {
      /// <summary>
      /// A service used for serializing and deserializing objects.
      /// </summary>
      private readonly ISerializationService customSerializationService;

      /// <summary>
      /// The TemplateEditorViewModel, used to access margins via dependency injection.
      /// </summary>
      private TemplateEditorViewModel templateEditorViewModel;

      /// <summary>
      /// The margin of error of the drop location of a component.
      /// </summary>
      private const double DropOffset = 50;

      /// <summary>
      /// The RadDiagram used by each implementation of the designer.
      /// </summary>
      private RadDiagram radDiagram;

      /// <summary>
      /// Initializes a new instance of the RadDiagramDataTransferService class.
      /// </summary>
      /// <param name="diagram">The diagram the service works on.</param>
      public RadDiagramDataTransferService(RadDiagram diagram) : base(diagram)
      {
         radDiagram = diagram;
         customSerializationService = diagram.ServiceLocator.GetService<ISerializationService>();
      }

      /// <summary>
      /// The TemplateEditorViewModel, used to access margins via dependency injection.
      /// </summary>
      public TemplateEditorViewModel TemplateEditorViewModel
      {
         set { templateEditorViewModel = value; }
      }

      /// <summary>
      /// Applies conversions to enable copy and pasting of the unique view models used in the IXTADOR Reporting implementation of Telerik's RadDiagram control.
      /// </summary>
      /// <param name="dataObject">The data to be pasted.</param>
      /// <param name="action">Sends the data.</param>
      public override void HandlePaste(DataObject dataObject, Action<DataTransferResult> action)
      {
         // Never null; Items stays null when the clipboard holds no diagram data, which ends the
         // paste here.
         var result = CustomHandleDiagramElementDrop(dataObject);
         if (result == null || result.Items == null)
         {
            return;
         }

         foreach (var item in result.Items)
         {
            // Only template nodes are registered and repositioned; other pasted items keep their
            // deserialized state.
            var nodeViewModel = item.Content as TemplateEditorNodeViewModel;

            if (nodeViewModel != null)
            {
               // Requires TemplateEditorViewModel to be set beforehand; the component is
               // registered before its position is adjusted.
               templateEditorViewModel.AddComponent(nodeViewModel.TemplateComponentViewModel);
               // Height goes first to match the parameter order of GetAdjustedPastePosition.
               nodeViewModel.Position = GetAdjustedPastePosition(nodeViewModel.Height, nodeViewModel.Width);
            }
         }
      }

      /// <summary>
      /// Maintains the position of a pasted component within the margins of the shape that they were pasted into.
      /// </summary>
      /// <param name="nodeHeight">The height of the node being pasted.</param>
      /// <param name="nodeWidth">The width of the node being pasted.</param>
      /// <returns>A point value with which to adjust the x and y coordinates of the pasted component.</returns>
      private Point GetAdjustedPastePosition(double nodeHeight, double nodeWidth)
      {
         // Starts from the mouse position relative to the diagram and clamps it so the whole node
         // lies inside the margin area.
         var pastePosition = Mouse.GetPosition(radDiagram);
         var minX = templateEditorViewModel.MarginIndicatorHorizontalOffset;
         // Subtracting the node width keeps the right edge inside: offset 20, margin width 500 and
         // node width 100 give X from 20 to 420, so a mouse X of 470 becomes 420.
         var maxX = templateEditorViewModel.MarginIndicatorWidth + templateEditorViewModel.MarginIndicatorHorizontalOffset - nodeWidth;
         var minY = templateEditorViewModel.MarginIndicatorVerticalOffset;
         var maxY = templateEditorViewModel.MarginIndicatorHeight + templateEditorViewModel.MarginIndicatorVerticalOffset - nodeHeight;
         // The minimum is checked first, so when a node is wider than the area a point left of it
         // snaps to the minimum.
         if (pastePosition.X < minX)
         {
            pastePosition.X = minX;
         }
         else if (pastePosition.X > maxX)
         {
            pastePosition.X = maxX;
         }

         if (pastePosition.Y < minY)
         {
            pastePosition.Y = minY;
         }
         else if (pastePosition.Y > maxY)
         {
            pastePosition.Y = maxY;
         }

         return pastePosition;
      }

      /// <summary>
      /// Takes and converts an object.
      /// </summary>
      /// <param name="dataObject">The data object to be converted.</param>
      /// <returns>The data transfer result containing the items and dataID inside a DataTransferService object.</returns>
      private DataTransferResult CustomHandleDiagramElementDrop(DataObject dataObject)
      {
         if (dataObject == null)
         {
            // Explicit check, because the lookups below would otherwise fail with a less clear
            // error.
            throw new ArgumentNullException("dataObject");
         }

         var result = new DataTransferResult();
         SerializationInfo serializationInfo = null;
         var textInfo = string.Empty;

         // Items and DiagramId are filled only when the data object holds diagram serialization
         // data.
         if (this.TryGetDiagramSerializationInfo(dataObject, out serializationInfo))
         {
            result.Items = this.customSerializationService.DeserializeItems(serializationInfo, true);
            result.DiagramId = this.customSerializationService.GetMetadataId(serializationInfo);
         }

         // Text is read independently, so a result may carry text with no items.
         if (CustomTryGetStringInfo(dataObject, out textInfo))
         {
            result.Text = textInfo;
         }

         return result;
      }

      /// <summary>
      /// Sets the text of the dataObject.
      /// </summary>
      /// <param name="dataObject">Contains a string that is being cast as an object.</param>
      /// <param name="text">The text info of the object, now set to the text of the dataObject.</param>
      /// <returns>A Boolean representing whether or not the conversion was successful.</returns>
      private static bool CustomTryGetStringInfo(DataObject dataObject, out string text)
      {
         // GetData returns null when no string format is present, which is treated as no text.
         object data = dataObject.GetData(typeof(string));
         if (data != null)
         {
            text = (string)data;
            return true;
         }

         text = null;
         return false;
      }
   }
}
