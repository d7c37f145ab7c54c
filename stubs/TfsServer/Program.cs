// Stand-in for a Team Foundation Server collection, serving the paths listed in a file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TfsServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] lines = File.ReadAllLines(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic | AuthenticationSchemes.Anonymous;
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                string path = context.Request.QueryString["path"];
                string answer = string.Empty;
                HttpListenerBasicIdentity identity = context.User?.Identity as HttpListenerBasicIdentity;
                // Unlike a real collection server, this checks credentials against a single
                // name,password pair from the third argument, and with no third argument it
                // accepts every request.
                if (args.Length > 2 && identity?.Name + "," + identity?.Password != args[2])
                {
                    response.AddHeader("WWW-Authenticate", "Basic");
                    response.StatusCode = 401;
                }
                else if (path != null)
                {
                    string held = lines.FirstOrDefault(line => (line.Split(';')[0] + "/").StartsWith(path + "/", StringComparison.OrdinalIgnoreCase));
                    if (held == null)
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        answer = lines.FirstOrDefault(line => line.StartsWith(path + ";C", StringComparison.OrdinalIgnoreCase)) ?? held.Substring(0, path.Length);
                    }
                }
                response.Close(Encoding.UTF8.GetBytes(answer), false);
            }
        }
    }
}
