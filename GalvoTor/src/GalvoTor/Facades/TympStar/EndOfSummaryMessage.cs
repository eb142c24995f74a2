/*
 * Record added after each test's graph messages: the base part for 3 plus the tail.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    public class EndOfSummaryMessage : TympStarMessageBase
    {
        public EndOfSummaryMessage()
            : base(3)
        {
        }

        public override string GetMessagePart()
        {
            return AddTail(base.GetMessagePart());
        }
    }
}
