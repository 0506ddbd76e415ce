/*
 * Drives the running site over HTTP like a browser: Get loads a page, and Post resubmits it as
 * multipart form data with the hidden ASP.NET fields scraped from the last response plus the text
 * fields. Both keep url and page as the current state, so each Post must follow a Get or Post of
 * the same form. Every test instance has its own cookie-keeping client and a unique company name,
 * and uploaded pictures are checked directly in the server's file directory on this machine.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// 对 run.sh 启动的站点，像浏览器一样操作公司页面
public class CompanyItemTests
{
    const string Pages = "http://127.0.0.1:8080/Pages/";
    const string FilePathOnServer = "/var/lib/quasalia/files"; // Web.config 的 filePathOnServer
    const int MB20 = 1024 * 1024 * 20;
    /// <summary>
    /// The banner comes first because AddCompany_SavesItsPicturesAndListsIt uploads it on its own
    /// and then skips it here.
    /// </summary>
    static readonly (string button, string file)[] Pictures =
        { ("btnUploadBanner", "fuBanner"), ("btnLogo", "fuLogo"), ("btnAD", "fuAD"), ("btnBackdrop", "fuBackdrop"), ("btnSquareLogo", "fuSquareLogo") };

    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    readonly Dictionary<string, string> fields = new Dictionary<string, string>
    {
        ["txtCompanyName"] = "公司" + Guid.NewGuid().ToString("N"), ["txtWeibo"] = "weibo",
        ["txtDescription"] = "第一行\r\n第二行", ["txtGoalDesc"] = "目标", ["txtRewardDesc"] = "奖励",
    };
    /// <summary>
    /// The address and body of the last response, which Post reads and replaces.
    /// </summary>
    string url = "", page = "";

    async Task Get(string address)
    {
        url = Pages + address;
        page = await client.GetStringAsync(url);
    }

    // 提交页面，带上隐藏字段和文本框；file 不为 null 时附上 size 字节的图片
    async Task Post(string button, string? file = null, int size = 0)
    {
        var form = new MultipartFormDataContent();
        // Copies hidden fields whose names start with two underscores, such as view state and
        // event validation, decoding HTML entities in their values; the pattern needs name to come
        // before value inside the tag.
        foreach (Match m in Regex.Matches(page, "name=\"(__\\w+)\"[^>]*value=\"([^\"]*)\""))
            form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
        foreach (var field in fields)
            form.Add(new StringContent(field.Value), field.Key);
        // Sending the button's name with a value makes the server raise that button's click
        // handler.
        form.Add(new StringContent("上传"), button);
        if (file != null)
            form.Add(new ByteArrayContent(new byte[size]), file, "picture.jpg");
        var response = await client.PostAsync(url, form);
        // After redirects the final address becomes the current url, which lets tests check they
        // landed on CompanyList.aspx.
        url = response.RequestMessage!.RequestUri!.ToString();
        page = await response.Content.ReadAsStringAsync();
    }

    // 上传banner后提示的路径里的公司代码
    string BannerCompanyCode() =>
        Regex.Match(page, "alert\\('/CompanyImages/([-0-9a-f]+)/\\\\banner\\d{14}\\.jpg'\\)").Groups[1].Value;

    /// <summary>
    /// Lists file names in the company's folder under the server path; Directory.GetFiles throws if
    /// that folder does not exist.
    /// </summary>
    static IEnumerable<string?> SavedPictures(string code) =>
        Directory.GetFiles(Path.Combine(FilePathOnServer, "CompanyImages", code)).Select(Path.GetFileName);

    async Task<string> AddCompany()
    {
        await Get("CompanyItem.aspx");
        foreach (var (button, file) in Pictures)
            await Post(button, file, 100);
        await Post("btnSubmit");
        Assert.EndsWith("CompanyList.aspx", url);
        // Returns the new id from the list link whose text starts with the unique company name; no
        // match gives an empty string.
        return Regex.Match(page, "CompanyID=(\\d+)'>" + fields["txtCompanyName"]).Groups[1].Value;
    }

    [Fact]
    public async Task NewCompany_ShowsEmptyForm()
    {
        await Get("CompanyItem.aspx");
        Assert.Contains("<input type=\"text\" name=\"txtCompanyName\"", page);
        Assert.Contains("<input type=\"file\" name=\"fuSquareLogo\"", page);
    }

    [Fact]
    public async Task AddCompany_SavesItsPicturesAndListsIt()
    {
        await Get("CompanyItem.aspx");
        await Post("btnUploadBanner", "fuBanner", 100);
        string code = BannerCompanyCode();
        foreach (var (button, file) in Pictures.Skip(1))
            await Post(button, file, 100);
        await Post("btnSubmit");

        Assert.EndsWith("CompanyList.aspx", url);
        Assert.Contains(fields["txtCompanyName"], page);
        var saved = SavedPictures(code);
        foreach (string kind in new[] { "banner", "logo", "ad", "background", "squarelogo" })
            Assert.Contains(saved, f => Regex.IsMatch(f!, "^" + kind + "\\d{14}\\.jpg$"));
    }

    [Fact]
    public async Task EditCompany_ShowsItsFieldsAndUpdatesIt()
    {
        string id = await AddCompany();
        // Counts list links before editing, so the test can prove the save updated the row rather
        // than adding one.
        int companies = Regex.Matches(page, "CompanyID=").Count;

        await Get("CompanyItem.aspx?CompanyID=" + id);
        Assert.Contains("value=\"" + fields["txtCompanyName"] + "\"", page);
        Assert.Contains("第一行\r\n第二行</textarea>", page);
        await Post("btnUploadBanner", "fuBanner", 100);
        // The edit form reuses the company's folder, so the square logo uploaded while adding is
        // already there.
        Assert.Contains(SavedPictures(BannerCompanyCode()), f => f!.StartsWith("squarelogo"));
        fields["txtCompanyName"] += "改";
        await Post("btnSubmit");

        Assert.EndsWith("CompanyList.aspx", url);
        Assert.Contains("CompanyID=" + id + "'>" + fields["txtCompanyName"] + "<", page);
        Assert.Equal(companies, Regex.Matches(page, "CompanyID=").Count);
    }

    [Fact]
    public async Task Save_IsRefusedWhileAPictureIsMissing()
    {
        await Get("CompanyItem.aspx");
        await Post("btnSubmit");
        Assert.Contains("alert('banner图片没有上传！')", page);
        await Post("btnUploadBanner", "fuBanner", 100);
        await Post("btnSubmit");
        // Each refused save reports the first missing picture; with the banner present, the next
        // one reported is the background.
        Assert.Contains("alert('背景图片没有上传！')", page);

        await Get("CompanyList.aspx");
        // A refused save must not leave a row behind in the list.
        Assert.DoesNotContain(fields["txtCompanyName"], page);
    }

    [Fact]
    public async Task Upload_IsRefusedWithNoFileOrOver20MB()
    {
        await Get("CompanyItem.aspx");
        await Post("btnLogo");
        Assert.Contains("alert('附件文件不能为空！')", page);
        // One byte over the limit, 1024 * 1024 * 20 + 1 = 20,971,521 bytes, triggers the size
        // refusal.
        await Post("btnLogo", "fuLogo", MB20 + 1);
        Assert.Contains("alert('附件文件不能大于20M，请压缩或分割处理后在上传！')", page);
    }
}
