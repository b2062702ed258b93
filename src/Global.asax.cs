using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;


namespace Test
{
    public class Global : System.Web.HttpApplication
    {

        /// <summary>
        /// Nothing runs at application start.
        /// </summary>
        void Application_Start(object sender, EventArgs e)
        {            
        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown
        }

        /// <summary>
        /// Unhandled errors are not handled here and take the default ASP.NET error handling.
        /// </summary>
        void Application_Error(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Nothing runs when a session starts.
        /// </summary>
        void Session_Start(object sender, EventArgs e)
        {            
        }

        void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.
        }
    }
}
