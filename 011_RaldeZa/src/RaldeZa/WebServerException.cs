/*
 * Exception for web server setup errors, thrown by CLHttpWebServer when no port is set; the params
 * overload builds its message with string.Format.
 */
using System;


namespace RaldeZa
{
    namespace WebServer
    {
        public class WebServerException : ApplicationException
        {
			public WebServerException(string msg) : base(msg)
			{
			}

            public WebServerException(string fmt,params object[] args) : base( string.Format(fmt,args) )
			{
			}

			public WebServerException(string msg, Exception innerException) : base(msg, innerException)
			{
			}
        }
    }
}
