/*
 * Opens a MAPI mail compose dialog prefilled with a subject, an optional recipient and attached
 * files. The support variants use the fixed support address, and each method comes in a blocking
 * and an awaitable form.
 */
using System;
using System.Threading.Tasks;

namespace ValbeLia.IxtadorCore.Util;

public class EmailUtil
{
    private const string IxtadorSupportEmail = "service@vendor.example";
    private const string IxtadorLicensingEmail = "Licensing@vendor.example";

    public static void SendSupportWithAttachment(string subject, params string[] attachedFiles)
    {
        SendAttachments(IxtadorSupportEmail, subject, attachedFiles);
    }
    
    public static async Task SendSupportWithAttachmentAsync(string subject, params string[] attachedFiles)
    {
        await SendAttachmentsAsync(IxtadorSupportEmail, subject, attachedFiles);
    }

    public static void SendAttachments(string recipient, string subject, params string[] attachedFiles)
    {
        MapiMailMessage message = new(subject);
            
        // With no recipient the list stays empty, and the user fills it in within the dialog.
        if (!string.IsNullOrEmpty(recipient))
        {
            message.Recipients.Add(recipient);
        }

        message.Files.AddRange(attachedFiles);
        message.ShowDialog();
    }
    
    public static async Task SendAttachmentsAsync(string recipient, string subject, params string[] attachedFiles)
    {
        MapiMailMessage message = new(subject);
            
        if (!string.IsNullOrEmpty(recipient))
        {
            message.Recipients.Add(recipient);
        }

        message.Files.AddRange(attachedFiles);
        // Same as SendAttachments, but awaits ShowDialogAsync instead of blocking on ShowDialog.
        await message.ShowDialogAsync();
    }
}
