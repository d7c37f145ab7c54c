/*
 * Finds the version-control branch that holds a given item on a Team Foundation Server collection
 * and prints that branch's root. Main reads the item spec and switches, then connects with the
 * supplied login or without explicit credentials. It looks up the item and walks its server path
 * upward one folder at a time, querying branch objects at each level. The first level that returns
 * any branch ends the search, and the first object found there is printed. Each failure prints an
 * Error line and returns.
 */
using System;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Net;

namespace GetBranchFromPath
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("INFO: GetBranchFromPath usage\r\n GetBranchFromPath itemspec /collection:TeamProjectCollectionUrl [/login:username,[password]] [/detail]");
                return;
            }

            // The first argument is always the item spec, but the loop below also scans it, so an
            // option given first is parsed as that option too.
            string itemspec = args[0];
            string teamProjectCollectionUrl = null;
            string login = null;
            string password = null;
            bool detail = false;
            foreach (string argument in args)
            {
                if (argument.StartsWith("/collection:", true, System.Globalization.CultureInfo.CurrentCulture))
                {
                    teamProjectCollectionUrl = argument.Substring(12);
                }
                else if (argument.StartsWith("/login:", true, System.Globalization.CultureInfo.CurrentCulture))
                {
                    // 7 is the length of "/login:". "/login:bob,pw" gives login "bob" and password
                    // "pw", while "/login:bob" gives an empty password.
                    int passwordStart = argument.IndexOf(',');
                    if (passwordStart < 0)
                    {
                        login = argument.Substring(7);
                        password = string.Empty;
                    }
                    else
                    {
                        login = argument.Substring(7, passwordStart - 7);
                        password = argument.Substring(passwordStart + 1);
                    }
                }
                else if (argument.StartsWith("/detail", true, System.Globalization.CultureInfo.CurrentCulture))
                {
                    // This is a prefix match, so any argument that starts with "/detail" sets it.
                    detail = true;
                }
            }

            if (teamProjectCollectionUrl == null)
            {
                Console.WriteLine("Error: /collection:TeamProjectCollectionUrl parameter must be specified. e.g. http://mytfs/tfs/DefaultCollection");
                return;
            }

            TfsTeamProjectCollection tpc;

            if (login != null)
            {
                tpc = new TfsTeamProjectCollection(new Uri(teamProjectCollectionUrl), new NetworkCredential(login, password));
            }
            else
            {
                tpc = new TfsTeamProjectCollection(new Uri(teamProjectCollectionUrl));
            }

            if (tpc != null)
            {
                tpc.EnsureAuthenticated();
            }

            if (tpc == null || tpc.HasAuthenticated == false)
            {
                Console.WriteLine("Error: Couldn't connect to the Team Project collection, check URL and Login/password");
                return;
            }

            VersionControlServer svc = tpc.GetService<VersionControlServer>();

            Item currEntry = svc.GetItem(itemspec);

            string currPath = currEntry.ServerItem;
            BranchObject[] branchObjects = null;
            // Each pass trims the last segment. "$/P/Main/a.cs" tries "$/P/Main/a.cs", then
            // "$/P/Main", then "$/P", and "$" ends the loop because its length is 1.
            while (currPath != "$/" && currPath.Length > 2)
            {
                ItemIdentifier currItem = new ItemIdentifier(currPath);
                // RecursionType.None matches only a branch rooted at exactly this path.
                branchObjects = svc.QueryBranchObjects(currItem, RecursionType.None);
                if (branchObjects.Length > 0)
                    break;
                currPath = currPath.Substring(0, currPath.LastIndexOf('/'));
            }

            if (branchObjects == null || branchObjects.Length == 0)
            {
                Console.WriteLine("Error: Couldn't find the branch");
                return;
            }

            // Only the first branch object at the matched level is reported.
            BranchObject branchObject = branchObjects[0];

            if (detail)
            {
                // With /detail, WriteLine receives the whole root item object rather than only its
                // Item path.
                Console.WriteLine(branchObject.Properties.RootItem);
            }
            else
            {
                Console.WriteLine(branchObject.Properties.RootItem.Item);
            }
        }
    }
}
