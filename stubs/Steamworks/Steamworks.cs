// Stand-in for the Steamworks.NET API (Steam is a platform service, not part of this program): Steam is not
// running unless a test's own call says so (SteamHost); achievements and store pages opened are kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }

        public bool Equals(AppId_t other)
        {
            return m_AppId == other.m_AppId;
        }

        public override bool Equals(object other)
        {
            return other is AppId_t && Equals((AppId_t)other);
        }

        public override int GetHashCode()
        {
            return (int)m_AppId;
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0
    }

    public static class SteamAPI
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// True when the game must be started again through Steam: a real app id while Steam is not running.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            SteamHost.ThrowIfLibraryMissing();
            return !unOwnAppID.Equals(AppId_t.Invalid) && !SteamHost.Running;
        }

        public static bool Init()
        {
            SteamHost.ThrowIfLibraryMissing();
            IsInitialized = SteamHost.Running;
            return IsInitialized;
        }

        internal static void Reset()
        {
            IsInitialized = false;
        }
    }

    public static class SteamUserStats
    {
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamAPI.IsInitialized && SteamHost.achievements.Contains(pchName);
            return SteamAPI.IsInitialized;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.IsInitialized)
            {
                return false;
            }
            SteamHost.achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            if (SteamAPI.IsInitialized)
            {
                SteamHost.StoreCount++;
            }
            return SteamAPI.IsInitialized;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            SteamHost.storePagesOpened.Add(nAppID.m_AppId);
        }
    }

    /// <summary>
    /// The stand-in's own controls (not Steam's): whether Steam runs or its library is missing, and what the
    /// game did with it.
    /// </summary>
    public static class SteamHost
    {
        internal static readonly HashSet<string> achievements = new HashSet<string>();
        internal static readonly List<uint> storePagesOpened = new List<uint>();

        public static bool Running { get; set; }
        public static bool LibraryMissing { get; set; }
        public static int StoreCount { get; internal set; }

        public static IEnumerable<string> Achievements
        {
            get { return achievements; }
        }

        public static IReadOnlyList<uint> StorePagesOpened
        {
            get { return storePagesOpened; }
        }

        public static void Reset()
        {
            Running = false;
            LibraryMissing = false;
            StoreCount = 0;
            achievements.Clear();
            storePagesOpened.Clear();
            SteamAPI.Reset();
        }

        internal static void ThrowIfLibraryMissing()
        {
            if (LibraryMissing)
            {
                throw new DllNotFoundException("steam_api");
            }
        }
    }
}
