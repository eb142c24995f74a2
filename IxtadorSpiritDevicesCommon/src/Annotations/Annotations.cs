using System;

namespace ValbeLia.Annotations
{
   /// <summary>
   /// Indicates how method, constructor invocation, or property access
   /// over implicit instance or static (for C#6) value is used.
   /// </summary>
   /// <remarks>
   /// Should be used on attributes and are usable as combination of these two flags:
   /// <list>
   ///   <item><description><see cref="Access"/> - value would be read during execution;</description></item>
   ///   <item><description><see cref="Assign"/> - value would be set during execution;</description></item>
   ///   <item><description>
   ///     <see cref="InstantiatedWithFixedConstructorSignature"/> - object instantiation via "new" keyword
   ///     with one of default constructors;
   ///   </description></item>
   ///   <item><description>
   ///     <see cref="InstantiatedNoFixedConstructorSignature"/> - object could be instantiated by formatter
   ///     or DI container without exact constructor signature.
   ///   </description></item>
   /// </list>
   /// Annotation is intended to avoid false-positive AccessToStaticMemberViaDerivedType,
   /// ValueParameterNotUsed and another compiler warnings.
   /// </remarks>
   [Flags]
   public enum ImplicitUseKindFlags
   {
      /// <summary>
      /// The default combines Access, Assign and InstantiatedWithFixedConstructorSignature, which
      /// is 1 | 2 | 4 = 7.
      /// </summary>
      Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
      /// <summary>Value would be read implicitly during execution from code</summary>
      Access = 1,
      /// <summary>Value would be set implicitly during execution</summary>
      Assign = 2,
      /// <summary>
      /// Object could be instantiated implicitly from code via "new" keyword
      /// with one of default constructors.
      /// </summary>
      InstantiatedWithFixedConstructorSignature = 4,
      /// <summary>
      /// Object could be instantiated with no fixed constructor signature
      /// (via DI container, formatter or something else).
      /// </summary>
      InstantiatedNoFixedConstructorSignature = 8
   }

   /// <summary>
   /// Specifies what is considered to be used implicitly when marked
   /// with <see cref="ImplicitUseKindFlags.Access"/> or <see cref="ImplicitUseKindFlags.Assign"/>:
   /// <list>
   ///   <item><description>Only entity marked with attribute considered used.</description></item>
   ///   <item><description>Indirectly mentioned (i.e. used in inner sub-member expression).</description></item>
   /// </list>
   /// </summary>
   [Flags]
   public enum ImplicitUseTargetFlags
   {
      /// <summary>
      /// The default applies the annotation to the marked entity only, not to its members.
      /// </summary>
      Default = Itself,
      Itself = 1,
      Members = 2,
      /// <summary>
      /// Itself | Members = 3, so both the entity and its members count as used.
      /// </summary>
      WithMembers = Itself | Members
   }
}
