/*
 * Turns the runtime's reported platform and version into a short name such as "Windows 7", adding
 * the service pack when one is reported. Platforms other than Windows, and unmatched versions,
 * give an empty string.
 */
using System;

namespace Ixvanix.Common.Misc;

public static class OsVersionInfo
{
  /// <summary>
  /// Only the major number is compared, so any OS that reports 10 or higher passes.
  /// </summary>
  public static bool IsWindow10OrLater() => Environment.OSVersion.Version.Major >= 10;

  public static string Get()
  {
    var os = Environment.OSVersion;
    Version ver = os.Version;
    string description = string.Empty;

    switch (os.Platform)
    {
      case PlatformID.Win32Windows:
        switch (ver.Minor)
        {
          case 0:
            description = "95";
            break;
          case 10:
            if (ver.Revision.ToString() == "2222A")
              description = "98SE";
            else
              description = "98";
            break;
          case 90:
            description = "Me";
            break;
          default:
            break;
        }
        break;

      case PlatformID.Win32NT:
        // Known NT major/minor pairs are matched. For example, 6.1 gives "7", and any 6.x with a
        // minor above 2 gives "8.1".
        switch (ver.Major)
        {
          case 3:
            description = "NT 3.51";
            break;
          case 4:
            description = "NT 4.0";
            break;
          case 5:
            if (ver.Minor == 0)
              description = "2000";

            else
              description = "XP";
            break;
          case 6:
            if (ver.Minor == 0)
              description = "Vista";

            else if (ver.Minor == 1)
              description = "7";

            else if (ver.Minor == 2)
              description = "8";

            else
              description = "8.1";
            break;
          case 10:
            description = "10";
            break;
          default:
            break;
        }

        break;
    }

    // The prefix is added only when a name matched, so unknown versions stay empty rather than
    // becoming "Windows".
    if (description != string.Empty)
    {
      description = "Windows " + description;
      if (os.ServicePack != string.Empty)
        description += " " + os.ServicePack;
    }

    return description;
  }
}
