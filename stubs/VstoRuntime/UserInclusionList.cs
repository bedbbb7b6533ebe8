// Stand-in for the VSTO runtime's add-in security classes (Microsoft.VisualStudio.Tools.Office.Runtime,
// not on any package registry): only the members InclussionListManip calls. The user's inclusion list
// lives where the runtime keeps it, under HKCU\Software\Microsoft\VSTO\Security\Inclusion\{guid} with
// the values Url and PublicKey (Mono keeps HKCU in ~/.mono/registry).
using System;
using Microsoft.Win32;

namespace Microsoft.VisualStudio.Tools.Office.Runtime.Security
{
    /// <summary>
    /// An add-in manifest trusted by the user: its location and its publisher's public key.
    /// </summary>
    public class AddInSecurityEntry
    {
        public AddInSecurityEntry(Uri url, string publicKey)
        {
            Url = url;
            PublicKey = publicKey;
        }

        public Uri Url { get; private set; }

        public string PublicKey { get; private set; }
    }

    /// <summary>
    /// The add-in manifests that the current user trusts.
    /// </summary>
    public static class UserInclusionList
    {
        private const string InclusionKey = "Software\\Microsoft\\VSTO\\Security\\Inclusion";

        /// <summary>
        /// Adds the entry, replacing any entry of the same manifest.
        /// </summary>
        public static void Add(AddInSecurityEntry entry)
        {
            Remove(entry.Url);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InclusionKey + "\\" + Guid.NewGuid().ToString("B")))
            {
                key.SetValue("Url", entry.Url.AbsoluteUri);
                key.SetValue("PublicKey", entry.PublicKey);
            }
        }

        /// <summary>
        /// Removes every entry of the manifest.
        /// </summary>
        public static void Remove(Uri url)
        {
            using (RegistryKey list = Registry.CurrentUser.CreateSubKey(InclusionKey))
            {
                foreach (string name in list.GetSubKeyNames())
                {
                    string listed;
                    using (RegistryKey entry = list.OpenSubKey(name))
                    {
                        listed = entry.GetValue("Url") as string;
                    }
                    if (listed == url.AbsoluteUri)
                    {
                        list.DeleteSubKeyTree(name);
                    }
                }
            }
        }
    }
}
