/*
 * Resolves which program should open a file of a given extension by reading the Windows registry,
 * and reads and writes the product's own settings. RunFileWithSpecifiedExtensionHandler asks
 * GetProcessStartInfoForExtension for a command. That method tries the machine Install key, the
 * per-user Explorer UserChoice, HKEY_CLASSES_ROOT and then HKLM Software\Classes in that order,
 * stopping at the first Success. The command line found is split into executable and arguments,
 * with %1 replaced by the file. Most setting getters go through LoadRegistrySetting (the HKLM
 * Install key) or LoadUserRegistrySetting (the HKCU Settings key), and some prefer an INI file for
 * the online version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Qualeria.Utilities
{
    /// <summary>
    /// Static helpers only; each call opens and closes its own registry keys, so nothing is cached
    /// between calls.
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// Starts the handler for file and returns the info describing what was tried. If no
        /// registered command is found, or starting it throws, it starts the file path directly
        /// instead and still reports Success. Any exception from that direct start is returned as
        /// ErrorGeneric with the exception and extension.
        /// </summary>
        public static ZenvoriaProcessInfo RunFileWithSpecifiedExtensionHandler( string extension, string file )
        {
            try
            {
                // Stays true unless starting the registered command throws; it is combined with
                // Status below to decide on the direct start.
                bool started = true;

                // Get process info
                ZenvoriaProcessInfo info = GetProcessStartInfoForExtension( extension, file );
                // Set here because the lookup methods build their info objects without the
                // extension.
                info.Extension = extension;

                // If status is OK start new process
                if ( info.Status == ProcessStatus.Success )
                {
                    try
                    {
                        // Exceptions are swallowed here so the direct start below can still open
                        // the file.
                        Process.Start( info.Process );
                    }
                    catch
                    {
                        started = false;
                    }
                }

                // If error start the process normally which is opening a shell window
                if ( !started || info.Status != ProcessStatus.Success )
                {
                    Process.Start( file );
                    // Marked Success because the file was opened by the direct start; Process
                    // keeps whatever the lookup stored.
                    info.Status = ProcessStatus.Success;
                }

                return info;
            }
            catch ( Exception ex )
            {
                return new ZenvoriaProcessInfo( null, ProcessStatus.ErrorGeneric, ex, extension );
            }
        }

        /// <summary>
        /// Tries four sources in priority order and returns the first result whose Status is
        /// Success. When none succeed, the last source's result is returned, normally
        /// ErrorNoDefaultApp or ErrorGeneric. An exception escaping the lookups becomes
        /// ErrorGeneric carrying it.
        /// </summary>
        public static ZenvoriaProcessInfo GetProcessStartInfoForExtension( string extension, string file )
        {
            ZenvoriaProcessInfo info = new ZenvoriaProcessInfo( null, ProcessStatus.ErrorNoDefaultApp );

            RegistryKey baseKey = Registry.LocalMachine;
            try
            {
                // Reports ErrorNoDefaultApp when the Install key has no subkey for the extension,
                // so the search moves on.
                info = GetProgramQualeria( extension, file );
                if ( info != null && info.Status == ProcessStatus.Success )
                    return info;
                // Returns null when no UserChoice is set; the null check treats that like any
                // other failure.
                info = GetProgramFromUserChoice( Registry.ClassesRoot, Registry.CurrentUser, extension, file );
                if ( info != null && info.Status == ProcessStatus.Success )
                    return info;

                info = GetProgram( Registry.ClassesRoot, extension, file );
                if ( info != null && info.Status == ProcessStatus.Success )
                    return info;

                // Opened read-only; if this subkey is missing, the null key makes GetProgram
                // return ErrorGeneric.
                baseKey = Registry.LocalMachine.OpenSubKey( @"Software\Classes", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey | RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys );

                info = GetProgram( baseKey, extension, file );
                if ( info != null && info.Status == ProcessStatus.Success )
                    return info;
            }
            catch ( Exception ex )
            {
                info = new ZenvoriaProcessInfo( null, ProcessStatus.ErrorGeneric, ex );
            }
            finally
            {
                baseKey?.Close();
            }

            return info;
        }

        /// <summary>
        /// Follows the per-user default chosen in Explorer: FileExts\&lt;ext&gt;\UserChoice holds a
        /// ProgId, and that ProgId's shell\open\command default value under root is the command
        /// line. Returns null when any key or value along the way is missing, or after logging any
        /// exception.
        /// </summary>
        private static ZenvoriaProcessInfo GetProgramFromUserChoice( RegistryKey root, RegistryKey currentUser, string extension, string file )
        {
            try
            {
                // Open HKEY_CURRENT_USER
                if ( !extension.StartsWith( "." ) )
                {
                    extension = "." + extension;
                }

                using ( var extKey = currentUser.OpenSubKey( @"Software\\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension ) )
                {
                    if ( extKey != null )
                    {
                        using ( var usrChoice = extKey.OpenSubKey( "UserChoice" ) )
                        {
                            if ( usrChoice != null )
                            {
                                var progId = usrChoice.GetValue( "ProgId" );
                                if ( progId != null )
                                {
                                    var name = progId.ToString();
                                    using ( var prog = root.OpenSubKey( name ) )
                                    {
                                        if ( prog != null )
                                        {
                                            string programCommand;
                                            using ( var commandKey = prog.OpenSubKey( @"shell\open\command" ) )
                                                programCommand = commandKey.GetValue( null ).ToString();

                                            // Starts as ErrorNoDefaultApp; GetProcessStartInfoCore
                                            // switches it to Success and stores the start info on
                                            // it.
                                            ZenvoriaProcessInfo processInfo = new ZenvoriaProcessInfo( null, ProcessStatus.ErrorNoDefaultApp );
                                            GetProcessStartInfoCore( file, programCommand, processInfo );

                                            return processInfo;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                // Only logged, so the caller moves on to the next source.
                FileUtils.LogError( ex, "Qualeria" );
            }

            return null;
        }

        /// <summary>
        /// Two-step association lookup under baseKey: the extension key's default value names a
        /// ProgID, and ProgID\shell\open\command holds the command line. Example: .txt names
        /// txtfile, and txtfile\shell\open\command is read. Missing keys give ErrorNoDefaultApp; a
        /// null baseKey or any failure in the second step gives ErrorGeneric.
        /// </summary>
        private static ZenvoriaProcessInfo GetProgram( RegistryKey baseKey, string extension, string file )
        {
            ZenvoriaProcessInfo info = new ZenvoriaProcessInfo( null, ProcessStatus.ErrorNoDefaultApp );

            RegistryKey rk = null;

            string result;

            try
            {
                if ( baseKey == null )
                {
                    info.Status = ProcessStatus.ErrorGeneric;
                    return info;
                }

                if ( !extension.StartsWith( "." ) )
                {
                    extension = "." + extension;
                }

                rk = baseKey.OpenSubKey( extension, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey | RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys );

                if ( rk == null )
                {
                    info.Status = ProcessStatus.ErrorNoDefaultApp;
                    return info;
                }

                // An extension key with no default value makes ToString throw, which the catch
                // reports as ErrorNoDefaultApp with the exception.
                result = rk.GetValue( null ).ToString();
            }
            catch ( Exception ex )
            {
                info.Status = ProcessStatus.ErrorNoDefaultApp;
                info.Exception = ex;
                return info;
            }
            finally
            {
                // Closed here so rk can be reused for the command key below.
                rk?.Close();
            }

            try
            {
                rk = baseKey.OpenSubKey( result + @"\shell\open\command", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey | RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys );

                if ( rk == null )
                {
                    info.Status = ProcessStatus.ErrorNoDefaultApp;
                    return info;
                }

                result = rk.GetValue( null ).ToString();
                // GetProcessStartInfoCore writes Success and the start info into info, which is
                // what this method returns.
                ProcessStartInfo processStartInfo = GetProcessStartInfoCore( file, result, info );
            }
            catch ( Exception ex )
            {
                info.Exception = ex;
                info.Status = ProcessStatus.ErrorGeneric;
            }
            finally
            {
                rk?.Close();
            }

            return info;
        }

        /// <summary>
        /// Splits a registry command line into executable and arguments, then fills in the file. A
        /// leading quote means the executable runs to the next quote; otherwise it runs to the
        /// first space. Example: "C:\App\a.exe" /open "%1" with file x.doc gives FileName
        /// C:\App\a.exe and Arguments  /open "x.doc". It sets info to Success with this start info.
        /// </summary>
        private static ProcessStartInfo GetProcessStartInfoCore( string file, string program, ZenvoriaProcessInfo info )
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            if ( program.StartsWith( "\"" ) )
            {
                // indx is the closing quote, so Substring(1, indx - 1) takes exactly the text
                // between the quotes.
                var indx = program.IndexOf( "\"", 1 );

                psi.FileName = program.Substring( 1, indx - 1 );

                program = program.Substring( indx + 1, program.Length - ( indx + 1 ) );
            }
            else
            {
                psi.FileName = program.Split( ' ' )[0];
                // Removes every occurrence of the executable text and leaves the leading space on
                // the arguments; notepad.exe %1 leaves " %1".
                program = program.Replace( psi.FileName, "" );
            }

            string codeFormat = "%1";

            // For the three listed executables, a quoted %1 placeholder is appended when the
            // command has none.
            if ( !program.Contains( codeFormat ) )
            {
                if ( psi.FileName.ToLower().Contains( @"excel.exe" ) ||
                    psi.FileName.ToLower().Contains( @"winword.exe" ) ||
                    psi.FileName.ToLower().Contains( @"iexplore.exe" ) )
                {
                    program = String.Format( @"{0} ""{1}""", program, @"%1" ); // add file param to args at the end               
                }
            }

            // Replace fills every %1. Without a placeholder, the quoted file is appended: " -n"
            // with x.doc becomes ' -n "x.doc"'.
            program = program.Contains( codeFormat ) ? program.Replace( codeFormat, file ) : String.Format( @"{0} ""{1}""", program, file );

            psi.Arguments = program;

            info.Status = ProcessStatus.Success;
            info.Process = psi;

            return psi;
        }

        /// <summary>
        /// Reads a command line for the extension from the default value of the extension subkey
        /// under the machine Install key, then splits it the same way as GetProcessStartInfoCore. A
        /// missing key or a failed read gives ErrorNoDefaultApp, and a failed parse gives
        /// ErrorGeneric.
        /// </summary>
        private static ZenvoriaProcessInfo GetProgramQualeria( string extension, string file )
        {
            ZenvoriaProcessInfo info = new ZenvoriaProcessInfo( null, ProcessStatus.ErrorNoDefaultApp );

            string result;

            RegistryKey rk = null;

            try
            {
                if ( !extension.StartsWith( "." ) )
                {
                    extension = "." + extension;
                }

                // Registry64 reads the 64-bit view even from a 32-bit process, so both see the
                // same Install key.
                using ( var qualeriaKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    using ( var installKey = qualeriaKey.OpenSubKey( "SOFTWARE\\Qualeria Calvidor\\Install", false ) )
                    {
                        if ( installKey != null )
                        {
                            rk = installKey.OpenSubKey( extension, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey | RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys );
                        }
                    }
                }

                if ( rk == null )
                {
                    return info;
                }

                result = rk.GetValue( null ).ToString();
            }
            catch ( Exception ex )
            {
                info.Exception = ex;
                return info;
            }
            finally
            {
                rk?.Close();
            }

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();

                if ( result.StartsWith( "\"" ) )
                {
                    var indx = result.IndexOf( "\"", 1 );

                    psi.FileName = result.Substring( 1, indx - 1 );

                    result = result.Substring( indx + 1, result.Length - ( indx + 1 ) );
                }
                else
                {
                    psi.FileName = result.Split( ' ' )[0];
                    result = result.Replace( psi.FileName, "" );
                }

                string codeFormat = "%1";

                if ( !result.Contains( codeFormat ) )
                {
                    if ( psi.FileName.ToLower().Contains( @"excel.exe" ) ||
                        psi.FileName.ToLower().Contains( @"winword.exe" ) ||
                        psi.FileName.ToLower().Contains( @"iexplore.exe" ) )
                    {
                        result = String.Format( @"{0} ""{1}""", result, @"%1" ); // add file param to args at the end               
                    }
                }

                result = result.Contains( codeFormat ) ? result.Replace( codeFormat, file ) : String.Format( @" ""{0}""", file );

                psi.Arguments = result;

                info.Status = ProcessStatus.Success;
                info.Process = psi;
            }
            catch ( Exception ex )
            {
                info.Exception = ex;
                info.Status = ProcessStatus.ErrorGeneric;
            }

            return info;
        }

        /// <summary>
        /// True when the App Paths entry named below has a non-empty Path value. Registry.GetValue
        /// returns null for a missing key, so ToString throws and the catch returns false; a
        /// missing value returns the "" default.
        /// </summary>
        public static bool IsOutlookInstalled()
        {
            try
            {
                var key = Registry.GetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE", "Path", "" );

                if ( !string.IsNullOrEmpty( key.ToString() ) )
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the ProgID key opened below exists in HKEY_CLASSES_ROOT; its contents are
        /// not read.
        /// </summary>
        public static bool IsExcelInstalled()
        {
            using ( RegistryKey curVer = Registry.ClassesRoot )
            {
                using ( var installKey = curVer.OpenSubKey( @"Excel.Application" ) )
                {
                    return installKey != null;
                }
            }
        }

        public static bool IsSmartBackupOnServer()
        {
            return GetBoolRegisterValue( "IsSmartBackupOnServer" );
        }

        /// <summary>
        /// Installed means the machine InstallPath setting names an existing directory. If
        /// Directory.Exists throws, the catch returns true, since the value was already checked to
        /// be non-empty.
        /// </summary>
        public static bool IsSmartSenterInstalled()
        {
            var regValue = LoadRegistrySetting( "InstallPath" );
            if ( string.IsNullOrEmpty( regValue ) )
            {
                return false;
            }

            try
            {
                return Directory.Exists( regValue );
            }
            catch
            {
                return !string.IsNullOrEmpty( regValue );
            }
        }

        public static bool IsInternetCheckDisabled()
        {
            return GetBoolRegisterValue( "DisableInternetCheck" );
        }
        public static bool IsUpdateDisabled()
        {
            return GetBoolRegisterValue( "DisableSoftwareUpdate" );
        }
        public static bool IsBackupDisabled()
        {
            return GetBoolRegisterValue( "DisableBackup" );
        }

        public static bool IsQualeriaOnlineVersion()
        {
            return GetBoolRegisterValue( "IsOnlineVersion" );
        }

        /// <summary>
        /// Checks the user Settings key first, then the machine Install key; either one being
        /// "true" is enough.
        /// </summary>
        public static bool IsCloudPowerAdmin()
        {
            if ( GetBoolRegisterValue( "IsCloudPowerAdmin", true ) )
                return true;

            return GetBoolRegisterValue( "IsCloudPowerAdmin" );
        }

        public static bool CanSkipSqlUserScripting()
        {
            return GetBoolRegisterValue("CanSkipSqlUserScripting");
        }

        public static bool IsAskRTFQuestionEnabled()
        {
            return GetBoolRegisterValue("IsAskRTFQuestionEnabled");
        }

        /// <summary>
        /// For the online version, an existing INI file decides on its own through [License]
        /// OverrideCreateNewSmartProdBlock, giving false when the entry is empty or not "true".
        /// Otherwise the machine registry value is used.
        /// </summary>
        public static bool OverrideCreateNewSmartProdBlock()
        {
            if ( IsQualeriaOnlineVersion() )
            {
                var path = GetQualeriaOnlineSmartInfoPath();
                if ( File.Exists( path ) )
                {
                    var ini = new IniFileName( path );
                    var value = ini.GetEntryValue( "License", "OverrideCreateNewSmartProdBlock" );

                    if ( string.IsNullOrEmpty( value ) )
                    {
                        return false;
                    }

                    if ( value.ToLower() == "true" )
                    {
                        return true;
                    }

                    return false;
                }
            }

            return GetBoolRegisterValue("OverrideCreateNewSmartProdBlock");
        }

        /// <summary>
        /// Splits the online INI's [Connection] DatabaseList on ';', so "A;B" gives [A, B]; empty
        /// items from "A;;B" are kept. Returns null for non-online installs, a missing file or an
        /// empty entry.
        /// </summary>
        public static List<string> GetCustomOnlineLoginDatabaseList()
        {
            if ( IsQualeriaOnlineVersion() )
            {
                var path = GetQualeriaOnlineSmartInfoPath();
                if ( File.Exists( path ) )
                {
                    var ini = new IniFileName( path );
                    var value = ini.GetEntryValue( "Connection", "DatabaseList" );

                    if (!string.IsNullOrEmpty( value ) )
                    {
                        return value.Split( ';' ).ToList();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Null when the machine Install key or the value is missing; the folder getters below
        /// behave the same for their own key.
        /// </summary>
        public static string GetMachineTemporaryFolder()
        {
            string folder = LoadRegistrySetting( "CustomTempFolder" );

            return folder;
        }

        public static string GetCurrentUserTemporaryFolder()
        {
            string folder = LoadUserRegistrySetting( "CustomTempFolder" );

            return folder;
        }

        public static string GetMachineTemporaryReportFolder()
        {
            string folder = LoadRegistrySetting( "CustomReportFolder" );

            return folder;
        }

        /// <summary>
        /// Read as a boolean where only "true", in any case, counts, so "yes" or "1" give false.
        /// </summary>
        public static bool CleanMachineTemporaryReportFolderOnStartup()
        {
            string value = LoadRegistrySetting( "CustomReportFolderDeleteFilesOnStartup" );

            if ( string.IsNullOrEmpty( value ) )
            {
                return false;
            }

            return ( value.ToLower() == "true" ) ? true : false;
        }

        public static string GetCurrentUserTemporaryReportFolder()
        {
            string folder = LoadUserRegistrySetting( "CustomReportFolder" );

            return folder;
        }

        public static bool CleanCurrentUserTemporaryReportFolderOnStartup()
        {
            string value = LoadUserRegistrySetting( "CustomReportFolderDeleteFilesOnStartup" );
            if ( string.IsNullOrEmpty( value ) )
            {
                return false;
            }

            return ( value.ToLower() == "true" ) ? true : false;
        }

        /// <summary>
        /// The registry override is used only if it points at an existing file. Otherwise the fixed
        /// default path is returned whether or not that file exists, which is why callers check
        /// File.Exists.
        /// </summary>
        public static string GetQualeriaOnlineSmartInfoPath()
        {
            var regValue = LoadRegistrySetting("OnlineSmartInfoPath");

            //If registry value exists and file exists we accept it.
            if (!string.IsNullOrEmpty(regValue) && File.Exists(regValue))
            {
                return regValue;
            }

            // Default that will be used by all if not overridden in the registry.
            return @"I:\Systemfiler\Bin\SmartInfo.ini";
        }

        /// <summary>
        /// A non-empty user setting wins outright, even "false"; the machine value applies only
        /// when the user one is missing or empty.
        /// </summary>
        public static bool IsMultipleInstancesAllowed()
        {
            var userRegValue = LoadUserRegistrySetting( "IsMultipleInstancesAllowed" );
            if ( !string.IsNullOrEmpty( userRegValue ) )
            {
                return GetBoolFromStringValue( userRegValue );
            }

            var regValue = LoadRegistrySetting("IsMultipleInstancesAllowed");
            return GetBoolFromStringValue(regValue);
        }
        /// <summary>
        /// Same user-over-machine precedence as IsMultipleInstancesAllowed.
        /// </summary>
        public static bool IsRevisionItemMode()
        {
            var userRegValue = LoadUserRegistrySetting("IsRevisionItemMode");
            if (!string.IsNullOrEmpty(userRegValue))
            {
                return GetBoolFromStringValue(userRegValue);
            }

            var regValue = LoadRegistrySetting("IsRevisionItemMode");
            return GetBoolFromStringValue(regValue);
        }
        /// <summary>
        /// For the online version, a non-empty INI [Mode] entry decides; otherwise the user value
        /// is checked, then the machine value.
        /// </summary>
        public static bool IsRecycleTreeViewItemDeactivated()
        {
            if (IsQualeriaOnlineVersion())
            {
                var path = GetQualeriaOnlineSmartInfoPath();
                if (File.Exists(path))
                {
                    var ini = new IniFileName(path);
                    var value = ini.GetEntryValue("Mode", "IsRecycleTreeViewItemDeactivated");


                    if (!string.IsNullOrEmpty(value))
                    {
                        return (value.ToLower() == "true") ? true : false; 
                    }
                }
            }

            return GetBoolRegisterValueFromUserThenCommon("IsRecycleTreeViewItemDeactivated");
        }

        /// <summary>
        /// Same INI-then-registry order as IsRecycleTreeViewItemDeactivated, using the IsDanishUser
        /// entry.
        /// </summary>
        public static bool IsDanishUser()
        {
            if (IsQualeriaOnlineVersion())
            {
                var path = GetQualeriaOnlineSmartInfoPath();
                if (File.Exists(path))
                {
                    var ini = new IniFileName(path);
                    var value = ini.GetEntryValue("Mode", "IsDanishUser");


                    if (!string.IsNullOrEmpty(value))
                    {
                        return (value.ToLower() == "true") ? true : false; 
                    }
                }
            }

            return GetBoolRegisterValueFromUserThenCommon("IsDanishUser");
        }

        /// <summary>
        /// Writes "True" or "False" to the user Settings key and does nothing if that key does not
        /// exist.
        /// </summary>
        public static void SetDanishUser(bool isEnabled)
        {
            SetUserRegistrySetting("IsDanishUser", isEnabled ? "True" : "False");
        }

        /// <summary>
        /// A Danish user always gets "da". Otherwise the user value is returned, then the machine
        /// value, which may be null.
        /// </summary>
        public static string CountryCode()
        {
            if ( IsDanishUser() )
                return "da";

            var countryCode = LoadUserRegistrySetting( "CountryCode" );
            if ( string.IsNullOrEmpty( countryCode ) )
            {
                countryCode = LoadRegistrySetting( "CountryCode" );
            }
            return countryCode;
        }

        /// <summary>
        /// Always writes the user value. The machine value is written only on request, and that
        /// write returns false on failure instead of throwing.
        /// </summary>
        public static void SetCountryCode( string value, bool setCommonRegistry = false )
        {
            SetUserRegistrySetting( "CountryCode", value );
            if ( setCommonRegistry )
                SetCommonRegistrySetting( "CountryCode", value );
        }

        /// <summary>
        /// Falls back to the fixed name when the machine setting is missing or empty, so this never
        /// returns null or empty.
        /// </summary>
        public static string SetupName()
        {
            var regValue = LoadRegistrySetting("SetupName");
            if (!string.IsNullOrEmpty(regValue))
            {
                return regValue;
            }

            return "SmartSenter";
        }

        /// <summary>
        /// Case-sensitive prefix match on the setup name; the fallback name never matches.
        /// </summary>
        public static bool IsSetupSmartKalk()
        {
            string setupName = SetupName();
            if ( string.IsNullOrEmpty( setupName ) )
            {
                return false;
            }

            return setupName?.StartsWith( "SmartKalk" ) ?? false;
        }

        public static bool IsSiteBetaUser()
        {
            return GetBoolRegisterValueFromUserThenCommon( "IsSiteBetaUser" );
        }

        public static bool IsBetaUser()
        {
            return GetBoolRegisterValueFromUserThenCommon( "IsBetaUser" );
        }

        public static bool IsPowerUser()
        {
            return GetBoolRegisterValueFromUserThenCommon( "IsPowerUser" );
        }

        /// <summary>
        /// The user value comes first, and a user "false" is final; only a missing or empty user
        /// value falls through to the machine value.
        /// </summary>
        public static bool GetBoolRegisterValueFromUserThenCommon( string name )
        {
            var userRegValue = LoadUserRegistrySetting( name );
            if ( string.IsNullOrEmpty( userRegValue ) )
            {
                userRegValue = LoadRegistrySetting( name );
            }

            return GetBoolFromStringValue( userRegValue );
        }

        /// <summary>
        /// Reverse precedence: the machine value comes first, and the user value is read only when
        /// the machine one is missing or empty.
        /// </summary>
        public static bool GetBoolRegisterValueFromCommonThenUser( string name )
        {
            var userRegValue = LoadRegistrySetting( name );
            if ( string.IsNullOrEmpty( userRegValue ) )
            {
                userRegValue = LoadUserRegistrySetting( name );
            }

            return GetBoolFromStringValue( userRegValue );
        }

        /// <summary>
        /// Reads from one place only: the user Settings key when checkUserRegistry is true,
        /// otherwise the machine Install key.
        /// </summary>
        public static bool GetBoolRegisterValue( string name, bool checkUserRegistry = false )
        {
            string value = checkUserRegistry ? LoadUserRegistrySetting( name ) : LoadRegistrySetting( name );
            if ( string.IsNullOrEmpty( value ) )
            {
                return false;
            }

            return GetBoolFromStringValue( value );
        }

        /// <summary>
        /// Only a case-insensitive "true" counts; null, empty, "True " with a space, "1" or "yes"
        /// all give false.
        /// </summary>
        private static bool GetBoolFromStringValue( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return false;
            }

            return ( value.ToLower() == "true" ) ? true : false;
        }

        /// <summary>
        /// Reads the value from the Install key in the 64-bit view of hive, which is HKLM by
        /// default. Returns null when the key or value is missing. Non-string values come back
        /// through ToString, so a DWORD 1 reads as "1".
        /// </summary>
        public static string LoadRegistrySetting( string setting, RegistryHive hive = RegistryHive.LocalMachine )
        {
            string result = null;

            using ( var qualeriaKey = RegistryKey.OpenBaseKey( hive, RegistryView.Registry64 ) )
            {
                using ( var installKey = qualeriaKey.OpenSubKey( "SOFTWARE\\Qualeria Calvidor\\Install", false ) )
                {
                    result = installKey?.GetValue( setting )?.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup, but in HKCU under the Settings key, which is a different path from the
        /// Install key.
        /// </summary>
        public static string LoadUserRegistrySetting( string setting )
        {
            string result = null;

            using ( var qualeriaKey = RegistryKey.OpenBaseKey( RegistryHive.CurrentUser, RegistryView.Registry64 ) )
            {
                using ( var installKey = qualeriaKey.OpenSubKey( "SOFTWARE\\Qualeria\\Settings", false ) )
                {
                    result = installKey?.GetValue( setting )?.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the Settings key writable but never creates it, returning false when it is
        /// missing. Values are stored as strings, and exceptions propagate to the caller.
        /// </summary>
        public static bool SetUserRegistrySetting( string setting, string value )
        {
            using ( var qualeriaKey = RegistryKey.OpenBaseKey( RegistryHive.CurrentUser, RegistryView.Registry64 ) )
            {
                using ( var installKey = qualeriaKey.OpenSubKey( "SOFTWARE\\Qualeria\\Settings", true ) )
                {
                    if ( installKey == null )
                        return false;

                    installKey.SetValue( setting, value );
                }
            }

            return true;
        }

        /// <summary>
        /// Writes to the machine Install key; returns false when the key is missing or any
        /// exception occurs, such as lacking write rights.
        /// </summary>
        public static bool SetCommonRegistrySetting( string setting, string value )
        {
            try
            {
                using ( var qualeriaKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    using ( var installKey = qualeriaKey.OpenSubKey( "SOFTWARE\\Qualeria Calvidor\\Install", true ) )
                    {
                        if ( installKey != null )
                            installKey.SetValue( setting, value );
                        else
                            return false;
                    }
                }

                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }
    }
}
