using System.IO;

namespace ValbeLia.ObdeVo.Domain.Communication
{
    /// <summary>
    /// Object that can write itself as text.
    /// </summary>
    public interface IEncodable
    {
        void Encode(TextWriter textWriter);
    }
}
