/*
 * Gathers static path helpers: locating the executing assembly's directory, its parent and
 * Progress.exe beside it, comparing and relating paths, looking up special folders, and setting or
 * clearing hidden attributes on files and directory trees. Each location getter computes its value
 * on first call and keeps it in a static field, recomputing only while that field is null or
 * empty. GetProgressExe builds on GetAppDirWithRevitVersion, which builds on
 * GetCurrentAssemblyFullName, and GetAppDir takes the parent of that same directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Common
{
  public static class FileUtils
  {
    /// <summary>
    /// Lazy caches for the getters below; nothing here clears them, so once a non-empty value is
    /// found it stays for the life of the process.
    /// </summary>
    private static string currentAssemblyFullName;
    private static string appDirWithRevitVersion;
    private static string appDir;
    private static string appDataDir;
    private static string userAppDataRoamingDir;
    private static string userAppDataLocalDir;
    private static string userProfileDir;
    private static string userDesktopDir;
    private static string myDocumentDir;

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetRelativePath( string fromPath, string toPath )
    {
      fromPath.AssertNotNullOrEmpty( nameof( fromPath ) );
      toPath.AssertNotNullOrEmpty( nameof( toPath ) );
      // Both arguments must be absolute paths, since the Uri constructor throws on relative
      // strings.
      Uri uri1 = new Uri( fromPath );
      Uri uri2 = new Uri( toPath );
      if ( uri1.Scheme != uri2.Scheme )
        return toPath;
      // MakeRelativeUri treats a fromPath without a trailing separator as a file. So from C:\a\b\
      // to C:\a\c\d.txt gives ..\c\d.txt, but from C:\a\b it gives c\d.txt. UnescapeDataString
      // then turns escapes such as %20 back into spaces.
      Uri relativeUri = uri1.MakeRelativeUri( uri2 );
      string relativePath = Uri.UnescapeDataString( relativeUri.ToString() );
      // Uri output uses forward slashes; for file paths they are turned into the platform
      // separator.
      if ( uri2.Scheme.Equals( Uri.UriSchemeFile, StringComparison.InvariantCultureIgnoreCase ) )
        relativePath = relativePath.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );
      return relativePath;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string AppendDirectorySeparatorChar( string path )
    {
      string str1 = path;
      char directorySeparatorChar = Path.DirectorySeparatorChar;
      string str2 = directorySeparatorChar.ToString();
      // Appends the separator only when it is missing, so C:\a becomes C:\a\ while C:\a\ is
      // returned unchanged.
      return !str1.EndsWith( str2 ) ? path + directorySeparatorChar.ToString() : path;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetCurrentAssemblyFullName()
    {
      if ( string.IsNullOrEmpty( currentAssemblyFullName ) )
        currentAssemblyFullName = Assembly.GetExecutingAssembly().Location;
      return currentAssemblyFullName;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetAppDirWithRevitVersion()
    {
      if ( StringExt.IsNullOrEmpty( appDirWithRevitVersion ) )
        appDirWithRevitVersion = Path.GetDirectoryName( GetCurrentAssemblyFullName() );
      return appDirWithRevitVersion;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetProgressExe()
    {
      return Path.Combine( GetAppDirWithRevitVersion(), "Progress.exe" );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetAppDir()
    {
      if ( StringExt.IsNullOrEmpty( appDir ) )
      {
        string appDirWithRevitVersion = GetAppDirWithRevitVersion();
        // Parent of the assembly's directory: for an assembly at C:\x\y\z.dll this is C:\x.
        appDir = Path.GetDirectoryName( appDirWithRevitVersion );
      }
      return appDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsSamePath( string path1, string path2 )
    {
      path1.AssertNotNull(nameof (path1));
      path2.AssertNotNull(nameof (path2));
      // Only the primary separator is trimmed, and only from the end, so C:\a\ and C:\a compare
      // equal but C:\a/ keeps its slash.
      char[] chArray1 = new char[1]
      {
        Path.DirectorySeparatorChar
      };
      string str1 = path1.TrimEnd( chArray1 );
      char[] chArray2 = new char[1]
      {
        Path.DirectorySeparatorChar
      };
      string str2 = path2.TrimEnd( chArray2 );
      return str1.OrdinalEquals( str2, true );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsParentPath( string path1, string path2 )
    {
      path1.AssertNotNull(nameof (path1));
      path2.AssertNotNull(nameof (path2));
      char[] chArray = new char[2]
      {
        Path.DirectorySeparatorChar,
        Path.AltDirectorySeparatorChar
      };
      string str = path1.TrimEnd( chArray );
      int length = str.Length;
      // Requires path2 to start with path1 (ordinal, ignoring case), to be longer, and to have a
      // separator right after it. So C:\a is a parent of C:\a\b and of C:\a\b\c, but not of C:\ab
      // or of C:\a itself. Trailing separators on path1 are trimmed first, so C:\a\ behaves the
      // same.
      return path2.StartsWith( str, StringComparison.OrdinalIgnoreCase ) && path2.Length > length && ( path2[length] == Path.DirectorySeparatorChar || path2[length] == Path.AltDirectorySeparatorChar );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetAppDataDir()
    {
      if ( StringExt.IsNullOrEmpty( appDataDir ) )
        appDataDir = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
      return appDataDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetUserAppDataRoamingDir()
    {
      if ( StringExt.IsNullOrEmpty( userAppDataRoamingDir ) )
        userAppDataRoamingDir = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
      return userAppDataRoamingDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetUserAppDataLocalDir()
    {
      if ( StringExt.IsNullOrEmpty( userAppDataLocalDir ) )
        userAppDataLocalDir = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
      return userAppDataLocalDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetUserProfileDir()
    {
      if ( StringExt.IsNullOrEmpty( userProfileDir ) )
        userProfileDir = Environment.GetFolderPath( Environment.SpecialFolder.UserProfile );
      return userProfileDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetUserDesktopDir()
    {
      if ( StringExt.IsNullOrEmpty( userDesktopDir ) )
        userDesktopDir = Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory );
      return userDesktopDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetMyDocumentDir()
    {
      if ( StringExt.IsNullOrEmpty( myDocumentDir ) )
        myDocumentDir = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
      return myDocumentDir;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void HideFile( string file )
    {
      FileAttributes attributes = File.GetAttributes( file );
      // Adds ReadOnly, Hidden and System while keeping every other attribute already set;
      // UnhideFile clears exactly these three.
      FileAttributes fileAttributes = attributes | FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System;
      File.SetAttributes( file, fileAttributes );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void UnhideFile( string file )
    {
      FileAttributes attributes = File.GetAttributes( file );
      FileAttributes fileAttributes = attributes & ~( FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System );
      File.SetAttributes( file, fileAttributes );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void HideDirectory( string directory, bool nest )
    {
      DirectoryInfo directoryInfo = new DirectoryInfo( directory );
      // The directory itself gets only Hidden and System, not ReadOnly. With nest set, each file
      // below also becomes ReadOnly through HideFile, and each subdirectory is handled
      // recursively.
      directoryInfo.Attributes = directoryInfo.Attributes | FileAttributes.Hidden | FileAttributes.System;
      if ( !nest )
        return;
      foreach ( FileInfo file in directoryInfo.EnumerateFiles() )
        HideFile( file.FullName );
      foreach ( DirectoryInfo directory1 in directoryInfo.EnumerateDirectories() )
        HideDirectory( directory1.FullName, true );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void UnhideDirectory( string directory, bool nest )
    {
      DirectoryInfo directoryInfo = new DirectoryInfo( directory );
      // Clears Hidden and System here; with nest set it also undoes HideFile on each file and
      // recurses into every subdirectory.
      directoryInfo.Attributes = directoryInfo.Attributes & ~( FileAttributes.Hidden | FileAttributes.System );
      if ( !nest )
        return;
      foreach ( FileInfo file in directoryInfo.EnumerateFiles() )
        UnhideFile( file.FullName );
      foreach ( DirectoryInfo directory1 in directoryInfo.EnumerateDirectories() )
        UnhideDirectory( directory1.FullName, true );
    }
  }
}
