/*
 * Single-method contract taking a file name to send as an attachment.
 */
using ValbeLia.IxtadorCore.Services;

namespace ValbeLia.IxtadorSuiteCore.Services
{
    public interface IEmailService
    {
        void SendAttachment(string fileName);
    }
}
