/*
 * Binds every company, sorted by name, to the rptCompany repeater on each load, postbacks
 * included.
 */
using System;

public partial class Page_CompanyList : System.Web.UI.Page
{
    QuasaLia.WADAL.Common.Company dalCompany = new QuasaLia.WADAL.Common.Company();

    protected void Page_Load(object sender, EventArgs e)
    {
        this.rptCompany.DataSource = dalCompany.GetList();
        this.rptCompany.DataBind();
    }
}
