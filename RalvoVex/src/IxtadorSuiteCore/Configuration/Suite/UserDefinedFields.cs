/*
 * Defines four fixed user-defined field entries, each pairing a stable key with a resource label
 * and an empty default value.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
   public sealed class UserDefinedFields : Enumeration<UserDefinedFields>
   {
      public static readonly UserDefinedFields Label1;
      public static readonly UserDefinedFields Label2;
      public static readonly UserDefinedFields Label3;
      public static readonly UserDefinedFields Label4;

      static UserDefinedFields()
      {
         Label1 = new UserDefinedFields("Field1", Resources.Field1Phrase, "");
         Label2 = new UserDefinedFields("Field2", Resources.Field2Phrase, "");
         Label3 = new UserDefinedFields("Field3", Resources.Field3Phrase, "");
         Label4 = new UserDefinedFields("Field4", Resources.Field4Phrase, "");

         // Makes Label1 the value that Enumeration<UserDefinedFields>.DefaultValue returns.
         DefaultValue = Label1;
      }

      /// <summary>
      /// The key is kept apart from the label passed to the base, so it stays fixed while the label
      /// comes from resources.
      /// </summary>
      private UserDefinedFields(string key, string fieldLable, string defaultValue)
         : base(fieldLable, defaultValue)
      {
         Key = key;
      }

      ///<summary> Key used to map from UI to Model property.</summary>
      public string Key { get; }
   }
}
