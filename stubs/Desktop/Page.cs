// Stand-in for System.Web.UI.Page (ASP.NET WebForms, not in .NET 10): only Page.Response.Write, as
// ExceptionReport calls it. The text written is kept in the response, in order.
using System.Text;

namespace System.Web
{
    public class HttpResponse
    {
        public StringBuilder Output { get; } = new StringBuilder();

        public void Write(string s)
        {
            Output.Append(s);
        }
    }
}

namespace System.Web.UI
{
    public class Page
    {
        public HttpResponse Response { get; } = new HttpResponse();
    }
}
