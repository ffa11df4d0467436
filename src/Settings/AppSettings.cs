/*
 * Serializable settings holding the server base URL that RestManager sends to.
 */
using System;

namespace Omega.Settings
{
    [Serializable]
    public class AppSettings
    {
        public string ServerUrl;
    }
}
