/*
 * Brings up the local servers that the tests' data connections use, starting each only if its port
 * does not yet accept a TCP connection, so servers left running by an earlier run are reused.
 * Start prepares the web folder, initializes and starts PostgreSQL and resets its table, then
 * launches the FastCGI host, nginx from a generated config and the SMTP sink, and finally waits
 * for the ports. Exec runs a command to completion and throws on failure; Spawn detaches a
 * long-running process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace BravoRo.Tests
{
    /// <summary>
    /// The servers the data connections reach, on 127.0.0.1, from Debian's packages (.ci/run installs them):
    /// PostgreSQL through unixODBC, nginx (files, WebDAV, basic auth) in front of fastcgi-mono-server4
    /// (tests/BravoRo.Tests/WebServices and the SharePoint stand-ins in stubs/SharePointWebServices), and an
    /// aiosmtpd SMTP sink that keeps each mail in a maildir. Start() starts what is not running yet.
    /// </summary>
    static class Servers
    {
        public const int Http = 8107, FastCgi = 9107, Postgres = 5437, Smtp = 25; // System.Web.Mail reaches port 25 only
        public static readonly string Url = "http://127.0.0.1:" + Http + "/";
        public static readonly string Odbc = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=" + Postgres + ";Database=postgres;Uid=postgres;Pwd=x;";
        /// <summary>
        /// Everything the servers write lives under this temp folder: the data directory, configs,
        /// logs, web files and mail.
        /// </summary>
        public static readonly string Run = Path.Combine(Path.GetTempPath(), "bravoro-servers");
        public static string Www { get { return Path.Combine(Run, "www"); } }
        public static string Mail { get { return Path.Combine(Run, "mail", "new"); } }

        public static void Start()
        {
            Directory.CreateDirectory(Www);
            Exec("chmod", "777 " + Www); // nginx's workers PUT into it
            // This file is rewritten on every Start, so /files/rows.xml holds two rows whatever
            // earlier tests PUT over it.
            File.WriteAllText(Path.Combine(Www, "rows.xml"), "<rows><row name=\"Ann\"/><row name=\"Bob\"/></rows>");
            if (!Listening(Postgres))
            {
                string pg = Path.Combine(Run, "pg"), bin = "/usr/lib/postgresql/15/bin/";
                // The data directory is initialized only once; with trust auth the password in
                // Odbc is not checked.
                if (!Directory.Exists(pg))
                {
                    Directory.CreateDirectory(pg);
                    Exec("chown", "postgres " + pg + " " + Run);
                    Exec("runuser", "-u postgres -- " + bin + "initdb -A trust -U postgres -D " + pg);
                }
                // -w waits until the server accepts connections, which is why Postgres is left out
                // of the final wait loop; -k places its Unix socket in Run.
                Exec("runuser", "-u postgres -- " + bin + "pg_ctl -w -D " + pg + " -l " + pg + ".log -o \"-p " + Postgres + " -k " + Run + " -c listen_addresses=127.0.0.1\" start");
            }
            // The table is dropped and refilled each time, so queries see exactly rows 1 Ann and 2
            // Bob.
            Exec("psql", "-h 127.0.0.1 -p " + Postgres + " -U postgres -c \"drop table if exists people; create table people(id int primary key, name varchar(40)); insert into people values (1, 'Ann'), (2, 'Bob');\"");
            if (!Listening(FastCgi))
            {
                string root = TestHost.Root;
                Spawn("fastcgi-mono-server4", "/applications=/:" + Path.Combine(root, "tests", "BravoRo.Tests", "WebServices") + ",/_vti_bin:" + Path.Combine(root, "stubs", "SharePointWebServices") + " /socket=tcp:127.0.0.1:" + FastCgi, "fastcgi.log");
            }
            if (!Listening(Http))
            {
                File.WriteAllText(Path.Combine(Run, "htpasswd"), "tester:{PLAIN}secret\n");
                File.WriteAllText(Path.Combine(Run, "nginx.conf"), NginxConf.Replace("RUN", Run).Replace("HTTP", Http.ToString()).Replace("FASTCGI", FastCgi.ToString()));
                Exec("nginx", "-p " + Run + "/ -c " + Path.Combine(Run, "nginx.conf") + " -e " + Path.Combine(Run, "nginx-error.log"));
            }
            if (!Listening(Smtp))
                Spawn("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Smtp + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(Run, "mail"), "smtp.log");
            // Waits at most 100 × 100 ms, about 10 seconds, per port, and goes on silently if a
            // server never comes up.
            foreach (int port in new[] { FastCgi, Http, Smtp })
                for (int i = 0; i < 100 && !Listening(port); i++) Thread.Sleep(100);
        }

        /// <summary>
        /// Both /files/ and /secure/ serve the same folder; only /secure/ demands the htpasswd
        /// login, and only /files/ creates missing directories on PUT. Other paths go to the
        /// FastCGI host.
        /// </summary>
        const string NginxConf = @"load_module /usr/lib/nginx/modules/ngx_http_dav_ext_module.so;
worker_processes 1;
pid RUN/nginx.pid;
events { worker_connections 64; }
http {
	access_log RUN/nginx-access.log;
	client_body_temp_path RUN/client_body;
	fastcgi_temp_path RUN/fastcgi;
	proxy_temp_path RUN/proxy;
	uwsgi_temp_path RUN/uwsgi;
	scgi_temp_path RUN/scgi;
	server {
		listen 127.0.0.1:HTTP;
		location /files/ { alias RUN/www/; dav_methods PUT; dav_ext_methods PROPFIND; create_full_put_path on; }
		location /secure/ { alias RUN/www/; dav_methods PUT; dav_ext_methods PROPFIND; auth_basic bravoro; auth_basic_user_file RUN/htpasswd; }
		location / {
			fastcgi_pass 127.0.0.1:FASTCGI;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO """";
			fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name;
		}
	}
}
";

        static bool Listening(int port)
        {
            // A refused connection throws SocketException, which is read as not running.
            try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", port); return true; } }
            catch (SocketException) { return false; }
        }

        static void Exec(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            // The combined output goes into the message so that a failed setup step shows why it
            // failed.
            if (p.ExitCode != 0) throw new Exception(file + " " + args + ": " + output);
        }

        // a server that stays running after the tests: started through setsid with its output in Run
        static void Spawn(string file, string args, string log)
        {
            // The trailing & inside sh puts the server in the background, so WaitForExit returns
            // once sh has started it.
            Process.Start(new ProcessStartInfo("setsid", "sh -c '" + file + " " + args + " >" + Path.Combine(Run, log) + " 2>&1 &'") { UseShellExecute = false }).WaitForExit();
        }
    }
}
