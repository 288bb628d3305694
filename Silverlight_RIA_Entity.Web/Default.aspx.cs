/*
 * ASP.NET code-behind for the default page: it declares the form1 control field and gives
 * Page_Load an empty body.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Silverlight_RIA_Entity.Web
{
    public class _Default : System.Web.UI.Page 
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
