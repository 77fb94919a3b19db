// Stand-in for the vendor's update server, which tells each site what to install.
// It listens on the address and port of the shipped SiteServerURL (SiteUpdater.cfg beside it) and answers:
//   SiteServerURL?Key=...&v=...&os=...  its policy file Policy.xml, encrypted with the project's Crypto
//   SiteServerURL?file=URL              Common.GetVerifySum of the file that URL names
//   any other path                      the file of that name beside it (Security.exe, Clisvc.pkg)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace JallaVio
{
    public static class UpdateServer
    {
        static void Main()
        {
            Start();
            Console.WriteLine("UpdateServer: " + Common.SiteServerURL);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start()
        {
            Uri site = new Uri(Common.SiteServerURL);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(site.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();

            Thread thread = new Thread(delegate()
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch
                    {
                        return;
                    }

                    try
                    {
                        Answer(ctx, site);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        ctx.Response.Abort();
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        static void Answer(HttpListenerContext ctx, Uri site)
        {
            HttpListenerRequest request = ctx.Request;
            byte[] body;
            if (request.Url.AbsolutePath == site.AbsolutePath && request.QueryString["file"] != null)
            {
                body = Encoding.UTF8.GetBytes(Common.GetVerifySum(File.ReadAllBytes(DataFile(new Uri(request.QueryString["file"])))));
            }
            else if (request.Url.AbsolutePath == site.AbsolutePath)
            {
                body = Encoding.UTF8.GetBytes(Crypto.Encrypt(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Policy.xml"))));
            }
            else
            {
                body = File.ReadAllBytes(DataFile(request.Url));
            }

            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        static string DataFile(Uri url)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(url.AbsolutePath));
        }
    }
}
