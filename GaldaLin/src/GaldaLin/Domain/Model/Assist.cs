/*
 * Lists the assist states (aided, unaided, hearing aid and cochlear implant) as Enumeration
 * values, each with a moniker and resource text.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
  public sealed class Assist : Enumeration<Assist>
  {
      public static readonly Assist Aided = new Assist("Aided", Resources.Aided);
      public static readonly Assist Unaided = new Assist("Unaided", Resources.Unaided);
      public static readonly Assist HearingAid = new Assist("HearingAid", Resources.HearingAidPhrase);
      public static readonly Assist CochlearImplant = new Assist("CochlearImplant", Resources.CochlearImplantPhrase);

      /// <summary>
      /// Unaided becomes the default; the four instances above are built before this body runs.
      /// </summary>
      static Assist()
    {
      DefaultValue = Unaided;
    }

    private Assist(string moniker, string linguaFranca) : base(moniker, linguaFranca)
    {
    }
  }
}
