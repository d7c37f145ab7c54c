// Stand-in for the Team Foundation client library, asking stubs/TfsServer over HTTP.
using System;
using System.Net;
using System.Net.Http;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection
    {
        private HttpClient client;

        public TfsTeamProjectCollection(Uri uri)
            : this(uri, null)
        {
        }

        public TfsTeamProjectCollection(Uri uri, ICredentials credentials)
        {
            client = new HttpClient(new HttpClientHandler { Credentials = credentials }) { BaseAddress = uri };
        }

        public bool HasAuthenticated { get; private set; }

        /// <summary>
        /// Unlike the library, which throws when authentication fails, this stub swallows
        /// connection errors and only leaves HasAuthenticated false.
        /// </summary>
        public void EnsureAuthenticated()
        {
            try
            {
                HasAuthenticated = client.GetAsync(string.Empty).Result.IsSuccessStatusCode;
            }
            catch (AggregateException)
            {
            }
        }

        public T GetService<T>() where T : class
        {
            return new VersionControlServer(client) as T;
        }
    }
}

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// Only None exists here, while the library also has OneLevel and Full; QueryBranchObjects
    /// ignores this argument anyway.
    /// </summary>
    public enum RecursionType
    {
        None
    }

    public class Item
    {
        public string ServerItem { get; set; }
    }

    public class ItemIdentifier
    {
        private string text;

        public ItemIdentifier(string item)
        {
            text = item;
            Item = item.Split(';')[0];
        }

        public string Item { get; }

        public override string ToString()
        {
            return text;
        }
    }

    public class BranchProperties
    {
        public ItemIdentifier RootItem { get; set; }
    }

    public class BranchObject
    {
        public BranchProperties Properties { get; set; }
    }

    public class VersionControlServer
    {
        private HttpClient client;

        internal VersionControlServer(HttpClient client)
        {
            this.client = client;
        }

        public Item GetItem(string path)
        {
            return new Item { ServerItem = Ask(path).Split(';')[0] };
        }

        public BranchObject[] QueryBranchObjects(ItemIdentifier item, RecursionType recursion)
        {
            string root = Ask(item.Item);
            return root.Contains(";") ? new BranchObject[] { new BranchObject { Properties = new BranchProperties { RootItem = new ItemIdentifier(root) } } } : new BranchObject[0];
        }

        private string Ask(string path)
        {
            return client.GetStringAsync("?path=" + Uri.EscapeDataString(path)).Result;
        }
    }
}
