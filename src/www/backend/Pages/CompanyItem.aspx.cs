/*
 * Backs an admin page that creates or edits a company record and uploads its five images to a file
 * share. On the first request, a numeric CompanyID in the request loads the existing model and
 * recovers the folder code from the third segment of its logo path; otherwise a new GUID becomes
 * the folder code and an empty model is created. Both values live in ViewState, so each upload
 * handler, run on its own postback, writes its file into FilePathOnServer\CompanyImages\<code>\
 * and records the relative path on the same model. Submit then copies the text fields in, requires
 * all five image paths to be set, adds or updates through the data layer and redirects to the
 * list.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QuasaLia.WADAL.Common;
using QuasaLia.WAModel.Common;
using System.Security.Principal;
using System.Runtime.InteropServices;

using QuasaLia.WACommon.Log;


using QuasaLias.WACommon.Security;

public partial class Page_CompanyItem : System.Web.UI.Page
{
    /// <summary>
    /// Data-access object created for every request; it is used for GetModel on first load and for
    /// Add or Update on submit.
    /// </summary>
    QuasaLia.WADAL.Common.Company dalCompany = new QuasaLia.WADAL.Common.Company();
    /// <summary>
    /// Each of the six settings properties reads AppSettings on every access; a missing key gives
    /// null, and ToString on it throws a NullReferenceException.
    /// </summary>
    public string FileLocalMappingPath
    {
        get
        {
            return ConfigurationManager.AppSettings["fileLocalMappingPath"].ToString();
        }
    }
    public string FilePathOnServer
    {
        get
        {
            return ConfigurationManager.AppSettings["filePathOnServer"].ToString();
        }
    }
    public string LocalUserName
    {
        get
        {
            return ConfigurationManager.AppSettings["LocalUserName"].ToString();
        }
    }
    public string LocalUserPassword
    {
        get
        {
            return ConfigurationManager.AppSettings["LocalUserPassword"].ToString();
        }
    }
    /// <summary>
    /// In every upload handler, the FileServer pair and the two path settings go to
    /// WNetAddConnection, and the Local pair goes to LogonImpersonate.
    /// </summary>
    public string FileServerUserName
    {
        get
        {
            return ConfigurationManager.AppSettings["FileServerUserName"].ToString();
        }
    }
    public string FileServerPassword
    {
        get
        {
            return ConfigurationManager.AppSettings["FileServerPassword"].ToString();
        }
    }
    /// <summary>
    /// Holds the company being edited across postbacks, and is null until Page_Load sets it on the
    /// first request. The upload handlers and SetCompanyProperty change this object in place, and
    /// the view state saved at the end of the request carries those changes to later postbacks.
    /// </summary>
    public QuasaLia.WAModel.Common.Company CompanyModel
    {
        get
        {
            if (ViewState["CompanyModel"] != null)
            {
                return ViewState["CompanyModel"] as QuasaLia.WAModel.Common.Company;
            }
            return null;
        }
        set
        {
            ViewState["CompanyModel"] = value;
        }
    }
    /// <summary>
    /// Folder name under CompanyImages for this company's files; it is an empty string until
    /// Page_Load sets it.
    /// </summary>
    public string CompanyCode
    {
        get
        {
            if (ViewState["CompanyCode"] != null)
            {
                return ViewState["CompanyCode"].ToString();
            }
            return string.Empty;
        }
        set
        {
            ViewState["CompanyCode"] = value;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first request sets up state; every postback relies on what ViewState carried
        // over.
        if (!IsPostBack)
        {
            // A missing or blank CompanyID takes the new-company branch. A present but non-numeric
            // ID matches neither branch, so CompanyModel stays null and CompanyCode stays empty.
            if (Request["CompanyID"] != null && Request["CompanyID"].Trim().Length > 0)
            {
                int CompanyID = 0;
                if (int.TryParse(Request["CompanyID"], out CompanyID))
                {
                    CompanyModel = dalCompany.GetModel(CompanyID);
                    string logopath = CompanyModel.LogoPhoto;
                    // A stored logo path has the form /CompanyImages/<code>/\logo<timestamp>.jpg.
                    // Splitting on '/' gives "", "CompanyImages", the code, then the file name, so
                    // index 2 is the code and new uploads land in the same folder.
                    string[] strPath = logopath.Split('/');
                    this.CompanyCode = strPath[2];
                    ShowCompany();
                }
            }
            else
            {
                // A fresh GUID gives a new company its own folder before any image is uploaded.
                this.CompanyCode = System.Guid.NewGuid().ToString();
                this.CompanyModel = new QuasaLia.WAModel.Common.Company();
            }
        }
    }
    private void ShowCompany()
    {
        this.txtWeibo.Text = this.CompanyModel.Weibo;
        // Stored text keeps line breaks as <br/>; turning them back into CRLF shows them as
        // separate lines in the text boxes, the reverse of SetCompanyProperty.
        this.txtDescription.Text = this.CompanyModel.Description.Replace("<br/>","\r\n");
        this.txtCompanyName.Text = this.CompanyModel.CompanyName;
        this.txtGoalDesc.Text = this.CompanyModel.GoalDescription.Replace("<br/>","\r\n");
        this.txtRewardDesc.Text = this.CompanyModel.RewardDescription.Replace("<br/>", "\r\n");
    }

    /// <summary>
    /// Saves only after CheckInput passes, so every image must already have been uploaded on
    /// earlier postbacks.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            if (CheckInput())
            {
                SetCompanyProperty();
                // CompanyID 0 means the record has not been saved yet, so it is inserted; any
                // other value updates the existing row.
                if (CompanyModel.CompanyID == 0)
                {
                    //新添加
                    dalCompany.Add(CompanyModel);
                }
                else
                {
                    dalCompany.Update(CompanyModel);
                }
                // Passing false skips Response.End, so no ThreadAbortException reaches the catch
                // below.
                Response.Redirect("CompanyList.aspx", false);
            }
        }
        catch (Exception ex)
        {

            // Failures are only logged; the page renders again with no message to the user.
            Logger.WriteErrorLog(ex);
        }
    }
    /// <summary>
    /// 检查输入是否合法
    /// </summary>
    /// <returns></returns>
    private bool CheckInput()
    {
        
        // Checks the five image paths in a fixed order and stops at the first one missing,
        // registering a single alert for it. Text fields are not checked here, and the paths are
        // set only by the upload handlers.
        if (this.CompanyModel.BannerPhoto == null || this.CompanyModel.BannerPhoto.Length <= 0)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "bannerphoto", "<script>alert('banner图片没有上传！');</script>");
            return false;
        }

        if (this.CompanyModel.BackGround == null || this.CompanyModel.BackGround.Length <= 0)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "bbbsdfer", "<script>alert('背景图片没有上传！');</script>");
            return false;
        }
        if (this.CompanyModel.ADPhoto == null || this.CompanyModel.ADPhoto.Length <= 0)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "ADPhoto", "<script>alert('中间广告图片没有上传！');</script>");
            return false;
        }
        if (this.CompanyModel.LogoPhoto == null || this.CompanyModel.LogoPhoto.Length <= 0)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "LogoPhoto", "<script>alert('Logo图片没有上传！');</script>");
            return false;
        }
        if (this.CompanyModel.SquareLogoPhoto == null || this.CompanyModel.SquareLogoPhoto.Length <= 0)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "LogoPhoto", "<script>alert('Square Logo图片没有上传！');</script>");
            return false;
        }

        return true;
    }
    /// <summary>
    /// 设置公司对象
    /// </summary>
    private void SetCompanyProperty()
    {
        // Text is trimmed, and the three long fields have CRLF turned into <br/>. Recommended and
        // Status are overwritten with false and ACTIVE on every save, for new and edited companies
        // alike.
        this.CompanyModel.CompanyName = this.txtCompanyName.Text.Trim();
        this.CompanyModel.Description = this.txtDescription.Text.Trim().Replace("\r\n","<br/>");
        this.CompanyModel.GoalDescription = this.txtGoalDesc.Text.Trim().Replace("\r\n", "<br/>");
        this.CompanyModel.Recommended=false;
        this.CompanyModel.RewardDescription =this.txtRewardDesc.Text.Trim().Replace("\r\n", "<br/>");
        this.CompanyModel.Status = "ACTIVE";
        this.CompanyModel.Weibo = this.txtWeibo.Text.Trim();

    }

    /// <summary>
    /// Each of the five upload handlers follows these same steps and differs only in the upload
    /// control, the file prefix and the model property it sets, so a change to one usually belongs
    /// in all five.
    /// </summary>
    protected void btnUploadBanner_Click(object sender, EventArgs e)
    {
        
            

        try
        {
            // No file chosen: an alert is shown and the handler stops, leaving the model
            // untouched.
            if (!this.fuBanner.HasFile)
            {
                ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能为空！');</script>");
                return;
            }
            // The limit is 1024*1024*20 = 20,971,520 bytes, so a file of 20,971,521 bytes is
            // refused. FileBytes is read, so the whole upload is already in memory when the check
            // runs.
            if (this.fuBanner.PostedFile.ContentLength > 0)
            {
                long length1 = fuBanner.FileBytes.LongLength;
                if (length1 > 1024 * 1024 * 20)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能大于20M，请压缩或分割处理后在上传！');</script>");
                    return;
                }
            }


            // For the code abc, the folder is FilePathOnServer\CompanyImages\abc\.
            string serverPath =FilePathOnServer+"\\CompanyImages\\" + this.CompanyCode + "\\";
            // Created before the share is connected and ended only after SaveAs, so the directory
            // check, the folder creation and the write all run between these two calls.
            LogonImpersonate impersonate = new QuasaLias.WACommon.Security.LogonImpersonate(LocalUserName, LocalUserPassword);
            WNetHelper.WNetAddConnection(FileServerUserName, FileServerPassword, FilePathOnServer, FileLocalMappingPath);
            if (!System.IO.Directory.Exists(serverPath))
            {
                // CreateDirectory also creates missing parent folders, so the first upload for a
                // company makes its folder.
                System.IO.Directory.CreateDirectory(serverPath);
            }
            // The name carries a timestamp down to the second, so a re-upload writes a new file
            // instead of reusing the old name. The .jpg extension is fixed whatever format was
            // uploaded.
            string bannerfn = "\\banner" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string filename = serverPath + bannerfn;

            this.fuBanner.PostedFile.SaveAs(filename);
            impersonate.LogoutImpersonate();

            // The stored value keeps the leading backslash from bannerfn, as in
            // /CompanyImages/abc/\banner<timestamp>.jpg.
            this.CompanyModel.BannerPhoto = "/CompanyImages/" + CompanyCode + "/" + bannerfn;
            // Only the banner handler shows the stored path back in an alert.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('" +CompanyModel.BannerPhoto+ "');</script>");
            
        }
        catch (Exception ex)
        {

            Logger.WriteErrorLog(ex);
        }



    }

    /// <summary>
    /// The path this handler stores is the one Page_Load splits later to recover CompanyCode when
    /// the company is edited.
    /// </summary>
    protected void btnLogo_Click(object sender, EventArgs e)
    {


        try
        {
            if (!this.fuLogo.HasFile)
            {
                ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能为空！');</script>");
                return;
            }
            if (this.fuLogo.PostedFile.ContentLength > 0)
            {
                long length1 = fuLogo.FileBytes.LongLength;
                if (length1 > 1024 * 1024 * 20)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能大于20M，请压缩或分割处理后在上传！');</script>");
                    return;
                }
            }


            string serverPath = FilePathOnServer + "\\CompanyImages\\" + this.CompanyCode + "\\";
            LogonImpersonate impersonate = new QuasaLias.WACommon.Security.LogonImpersonate(LocalUserName, LocalUserPassword);
            WNetHelper.WNetAddConnection(FileServerUserName, FileServerPassword, FilePathOnServer, FileLocalMappingPath);
            if (!System.IO.Directory.Exists(serverPath))
            {
                System.IO.Directory.CreateDirectory(serverPath);
            }
            string imagefn = "\\logo" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string filename = serverPath + imagefn;

            this.fuLogo.PostedFile.SaveAs(filename);
            impersonate.LogoutImpersonate();

            // The new LogoPhoto points into the same folder, so recovering the code from it still
            // finds this company's folder.
            this.CompanyModel.LogoPhoto = "/CompanyImages/" + CompanyCode + "/" + imagefn;



        }
        catch (Exception ex)
        {

            Logger.WriteErrorLog(ex);
        }

    }
    /// <summary>
    /// Same steps as the banner handler, saving with the prefix ad and storing the path in ADPhoto.
    /// </summary>
    protected void btnAD_Click(object sender, EventArgs e)
    {


        try
        {
            if (!this.fuAD.HasFile)
            {
                ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能为空！');</script>");
                return;
            }
            if (this.fuAD.PostedFile.ContentLength > 0)
            {
                long length1 = fuAD.FileBytes.LongLength;
                if (length1 > 1024 * 1024 * 20)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能大于20M，请压缩或分割处理后在上传！');</script>");
                    return;
                }
            }


            string serverPath =FilePathOnServer+"\\CompanyImages\\" + this.CompanyCode + "\\";
            LogonImpersonate impersonate = new QuasaLias.WACommon.Security.LogonImpersonate(LocalUserName, LocalUserPassword);
            WNetHelper.WNetAddConnection(FileServerUserName, FileServerPassword, FilePathOnServer, FileLocalMappingPath);
            if (!System.IO.Directory.Exists(serverPath))
            {
                System.IO.Directory.CreateDirectory(serverPath);
            }
            string adfn = "\\ad" + System.DateTime.Now.ToString("yyyyMMddHHmmss")+ ".jpg";
            string filename = serverPath + adfn;

            this.fuAD.PostedFile.SaveAs(filename);
            impersonate.LogoutImpersonate();

            this.CompanyModel.ADPhoto = "/CompanyImages/" + CompanyCode + "/" + adfn;
           

        }
        catch (Exception ex)
        {

            Logger.WriteErrorLog(ex);
        }

    }
    /// <summary>
    /// Reads from the fuBackdrop control but stores into BackGround with the prefix background;
    /// CheckInput checks this property second.
    /// </summary>
    protected void btnBackdrop_Click(object sender, EventArgs e)
    {


        try
        {
            if (!this.fuBackdrop.HasFile)
            {
                ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能为空！');</script>");
                return;
            }
            if (this.fuBackdrop.PostedFile.ContentLength > 0)
            {
                long length1 = fuBackdrop.FileBytes.LongLength;
                if (length1 > 1024 * 1024 * 20)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能大于20M，请压缩或分割处理后在上传！');</script>");
                    return;
                }
            }


            string serverPath =FilePathOnServer+"\\CompanyImages\\" + this.CompanyCode + "\\";
            LogonImpersonate impersonate = new QuasaLias.WACommon.Security.LogonImpersonate(LocalUserName, LocalUserPassword);
            WNetHelper.WNetAddConnection(FileServerUserName, FileServerPassword, FilePathOnServer, FileLocalMappingPath);
            if (!System.IO.Directory.Exists(serverPath))
            {
                System.IO.Directory.CreateDirectory(serverPath);
            }
            string backgroundfn = "\\background" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string filename = serverPath + backgroundfn;

            this.fuBackdrop.PostedFile.SaveAs(filename);
            impersonate.LogoutImpersonate();

            this.CompanyModel.BackGround = "/CompanyImages/" + CompanyCode + "/" + backgroundfn;
           
        }
        catch (Exception ex)
        {

            Logger.WriteErrorLog(ex);
        }

    }

    /// <summary>
    /// Square logo upload, stored in SquareLogoPhoto, the last path CheckInput requires.
    /// </summary>
    protected void btnSquareLogo_Click(object sender, EventArgs e)
    {


        try
        {
            if (!this.fuSquareLogo.HasFile)
            {
                ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能为空！');</script>");
                return;
            }
            if (this.fuSquareLogo.PostedFile.ContentLength > 0)
            {
                long length1 = fuSquareLogo.FileBytes.LongLength;
                if (length1 > 1024 * 1024 * 20)
                {
                    ClientScript.RegisterClientScriptBlock(typeof(Page), "ddddddfffd", "<script>alert('附件文件不能大于20M，请压缩或分割处理后在上传！');</script>");
                    return;
                }
            }


            string serverPath =FilePathOnServer+"\\CompanyImages\\" + this.CompanyCode + "\\";
            LogonImpersonate impersonate = new QuasaLias.WACommon.Security.LogonImpersonate(LocalUserName, LocalUserPassword);
            WNetHelper.WNetAddConnection(FileServerUserName, FileServerPassword, FilePathOnServer, FileLocalMappingPath);
            if (!System.IO.Directory.Exists(serverPath))
            {
                System.IO.Directory.CreateDirectory(serverPath);
            }
            string squarelogofn = "\\squarelogo" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string filename = serverPath + squarelogofn;

            this.fuSquareLogo.PostedFile.SaveAs(filename);
            impersonate.LogoutImpersonate();

            // Only the model held in ViewState changes here; nothing reaches the database until
            // submit.
            this.CompanyModel.SquareLogoPhoto = "/CompanyImages/" + CompanyCode + "/" + squarelogofn;
           

        }
        catch (Exception ex)
        {

            Logger.WriteErrorLog(ex);
        }

    }
}
