/*
 * Finds the installed UI languages by looking for satellite resource assemblies in the folders
 * beside an assembly. It also keeps a shared list that pairs each found culture's native name with
 * its LCID, for lookups in both directions. English is always included. Any subfolder that holds
 * "<assembly>.resources.dll" is added under its folder name, and the result is sorted by English
 * name. Cultures not yet recorded are then appended to the shared list, which only grows. The two
 * lookups fall back to English for anything not in that list, so GetInstalledLanguages must run
 * before they can find another language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Util
{
  public static class IxtadorLocalization
  {
    /// <summary>
    /// Item1 is a culture's native name and Item2 its LCID. Lookups walk the list in the order
    /// entries were added.
    /// </summary>
    private static readonly List<Tuple<string, int>> localizationReferenceList = new SequenceList<Tuple<string, int>>();

    public static List<CultureInfo> GetInstalledLanguages()
    {
      // Excludes nothing and searches the folders beside the calling assembly.
      return GetInstalledLanguages(new List<string>(), Assembly.GetCallingAssembly());
    }

    public static List<CultureInfo> GetInstalledLanguages(List<string> excludeLanguages, Assembly assembly)
    {
      var languageList = new List<CultureInfo>
      {
        new CultureInfo("en")
      };

      var directory = assembly == null ? null : Path.GetDirectoryName(assembly.Location);
      // With no assembly or no directory, only English is returned.
      if (string.IsNullOrEmpty(directory)) return languageList;

      var subdirectories = Directory.GetDirectories(directory).ToList();

      // this is optional but useful if you also don't want to include a few known 
      // languages that are not culture dlls    
      try
      {
        foreach (var di in subdirectories.Select(subdirectory => new DirectoryInfo(subdirectory)))
        {

          // The exclusion is an exact, case-sensitive match on the folder name.
          if (excludeLanguages != null && excludeLanguages.Contains(di.Name)) continue;

          var fileName = $"{assembly.GetName().Name}.resources.dll";
          if (di.GetFiles().ToList().FirstOrDefault(f => Equals(f.Name, fileName)) != null)
          {
            // A folder that holds the resource file but is not a culture name throws
            // CultureNotFoundException, which is an ArgumentException. The empty catch swallows
            // it, and that ends the scan, so later folders are not checked.
            languageList.Add(CultureInfo.GetCultureInfo(di.Name));
          }
        }
      }
      catch (ArgumentException)
      {
      }

      // Sort list
      languageList.Sort(new CultureInfoComparer());

      // Only LCIDs not yet present are appended, so repeated calls add nothing twice.
      foreach (var culture in languageList.Where(culture => localizationReferenceList.All(tuple => tuple.Item2 != culture.LCID)))
      {
        localizationReferenceList.Add(new Tuple<string, int>(culture.NativeName, culture.LCID));

      }

      return languageList;
    }

    public static bool IsLanguageSupported(string language, Assembly assembly = null)
    {
      if (assembly == null)
        assembly = Assembly.GetExecutingAssembly();

      // Rescans the folders on every call, which also adds any cultures found to the reference
      // list. With no assembly given, this library's own assembly is searched.
      return GetInstalledLanguages(null, assembly).FirstOrDefault(x => x.Name.CompareNoCase(language) == 0) != null;
    }

    public static string LanguageCodeToNativeString(int culturecode)
    {
      // An LCID not in the reference list gives English's native name instead.
      return localizationReferenceList.Any(localLang => localLang.Item2.Equals(culturecode)) ? new CultureInfo(culturecode).NativeName : new CultureInfo("en").NativeName;
    }

    public static int NativeStringToCultureCode(string nativeCultureString)
    {
      // Sequence is important for combobox and must match localizationReferenceList
      foreach (var localLan in localizationReferenceList)
      {
        // Exact, case-sensitive match; the first entry that matches wins.
        if (localLan.Item1.Equals(nativeCultureString))
          return localLan.Item2;
      }
      return new CultureInfo("en").LCID;
    }

    #region Nested type: CultureInfoComparer

    private class CultureInfoComparer : IComparer<CultureInfo>
    {
      #region IComparer<CultureInfo> Members

      public int Compare(CultureInfo infoX, CultureInfo infoY)
      {
        // The null-conditional operators let null cultures sort without throwing; string.Compare
        // orders a null name first.
        return string.Compare(infoX?.EnglishName, infoY?.EnglishName, CultureInfo.InvariantCulture, CompareOptions.None);
      }

      #endregion
    }

    #endregion
  }
}
