/*
 * Describes one otoscope image entry: the image with its id, capture time and comment, a read-only
 * Guid, an ear side, an image type and an optional slot assignment.
 */
using System;
using System.Drawing;

namespace EvnoVik
{
    public interface IOtoscopeEntry
    {
        Image OtoImage { get; set; }
        int ImageId { get; set; }
        DateTime CaptureDateTime { get; set; }
        Guid GuidId { get; }
        EarSide EarSide { get; set; }
        int ImageType { get; set; }
        string ImageTypeLabel { get; set; }
        string Comment { get; set; }
        int CaptureEarside { get; set; }
        int SlotAssignment { get; set; }
        bool HasAssignment { get; set; }
    }
}
