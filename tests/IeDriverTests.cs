using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeltaTro.Tests
{
	/// <summary>
	/// Drives the library as a capture program does, on pages served from 127.0.0.1.
	/// </summary>
	public class IeDriverTests : System.IDisposable
	{
		private static readonly PageServer Server = new PageServer();
		private const string States = "<form action='/state'><select name='state' onchange='this.form.submit()'><option value='AL'>Alabama</option><option value='CA'>California - Sacramento</option><option value='CO'>Colorado - Denver</option></select></form>";
		private const string LinkPage = "<a href='/report-2023.html'>Report 2023</a><a href='/report-2024.html'>Report 2024</a><a href='/pdf/report-2025.html'>Report 2025</a>";
		private readonly StringWriter Log = new StringWriter();
		private readonly IeDriver Driver = new IeDriver();

		public IeDriverTests()
		{
			XmlTextWriter CaptureLog = new XmlTextWriter(Log);
			CaptureLog.WriteStartElement("Capture");
			Driver.InitializeCaptureLog(CaptureLog);
		}

		public void Dispose()
		{
			Driver.Quit();
		}

		//
		// Serves the body as the page at sPath, titled sPath, and shows it
		//
		private void Show(string sPath, string sBody)
		{
			Server.Pages[sPath] = "<html><head><title>" + sPath + "</title></head><body>" + sBody + "</body></html>";
			Assert.True(Driver.NavigateToUrl(Server.Root + sPath, true));
		}

		[Fact]
		public void CaptureLogWritesEachStepWithItsTime()
		{
			Driver.WriteCaptureLogMessage("Step one", 0);
			Assert.Matches(@"<IedMessage>\[[^\]]+\] Step one</IedMessage>$", Log.ToString());
		}

		[Fact]
		public void ActivityFileKeepsItsFirstMessage()
		{
			string sActivityFile = @"c:\norrimex\ecs\WebEcsActivity.ccs";
			File.Delete(sActivityFile);
			Driver.WriteActivityFile("First");
			Driver.WriteActivityFile("Second");
			string sText = File.ReadAllText(sActivityFile);
			File.Delete(sActivityFile);
			Assert.Contains("<ActMessage>First</ActMessage>", sText);
			Assert.DoesNotContain("Second", sText);
		}

		[Fact]
		public void EachDriverHasAWindowToShowStopAndClose()
		{
			IeDriver Other = new IeDriver();
			Assert.NotEqual(0, Driver.GetIeHandle());
			Assert.NotEqual(Driver.GetIeHandle(), Other.GetIeHandle());
			Other.Quit();
			// The finalizer of a driver whose window has quit must not bring the process down
			new System.Action(() => new IeDriver().Quit())();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			Driver.MakeVisible(true);
			Server.Pages["/hang"] = "never";
			Driver.NavigateToUrl(Server.Root + "/hang");
			Assert.False(Driver.CheckAndWaitForPageRefresh(0));
			Driver.Stop();
			Assert.True(Driver.CheckAndWaitForPageRefresh(0));
		}

		[Fact]
		public void NavigatesWaitsReloadsAndReadsTheAddress()
		{
			Show("/first", "one");
			Assert.Equal(Server.Root + "/first", Driver.GetLocationUrl());
			Assert.Equal("/first", Driver.GetLocationName());
			Server.Pages["/untitled"] = "<p>no title</p>";
			Driver.NavigateToUrl(Server.Root + "/untitled");
			Driver.WaitForPageLoad();
			Assert.Equal(Server.Root + "/untitled", Driver.GetLocationName());
			Assert.True(Driver.Refresh(true));
			Assert.Equal(2, Server.Count("GET /untitled"));
			Driver.OpenUrl(Server.Root + "/opened", true);
			Assert.Equal(Server.Root + "/opened", Driver.GetLocationUrl());
		}

		[Fact]
		public void NavigateToUrlFailsWhenThePageShownIsElsewhere()
		{
			Server.Pages["/moved"] = "redirect /landing";
			Assert.False(Driver.NavigateToUrl(Server.Root + "/moved", true));
			Assert.Equal(Server.Root + "/landing", Driver.GetLocationUrl());
		}

		[Fact]
		public void WaitForPageGivesUpOnAPageThatNeverLoads()
		{
			Server.Pages["/never"] = "never";
			Assert.False(Driver.NavigateToUrl(Server.Root + "/never", true));
			Assert.Contains("WaitForPage() canceled", Log.ToString());
		}

		[Fact]
		public void GoesBackAndForwardThroughThePagesShown()
		{
			Show("/back", "a");
			Show("/forward", "b");
			Assert.True(Driver.GoBack(true));
			Assert.Equal(Server.Root + "/back", Driver.GetLocationUrl());
			Assert.True(Driver.GoForward(true));
			Assert.Equal(Server.Root + "/forward", Driver.GetLocationUrl());
		}

		[Fact]
		public void ReadsSetsAndClicksFieldsAndElements()
		{
			Show("/fields", "<input name='first' value='old'><input id='second'><input id='third'><input id='fourth' onclick=\"this.value='clicked'\">" +
				"<span id='tag' onclick=\"document.title='by id'\">Tag</span><b onclick=\"document.title='by value'\">Press</b>");
			Assert.Equal("old", Driver.EditboxGet("first"));
			Driver.EditboxSet("first", "new");
			Driver.SetElement("second", "2");
			Driver.EditboxClickAndSet("third", "3");
			Driver.EditboxClick("fourth");
			Assert.Equal("new 2 3 clicked", Driver.EditboxGet("first") + " " + Driver.EditboxGet("second") + " " + Driver.EditboxGet("third") + " " + Driver.EditboxGet("fourth"));
			Assert.Equal("Tag", Driver.GetElementById("tag").innerText);
			Driver.ClickElementById("tag");
			Assert.Equal("by id", Driver.GetLocationName());
			Driver.ClickElementByValue("B", "Press");
			Assert.Equal("by value", Driver.GetLocationName());
		}

		[Fact]
		public void ClicksButtonsByNameAndByCaption()
		{
			Show("/buttons", "<form method='post' action='/pressed'><input name='q' value='v'><input type='submit' name='go' value='Go'></form>");
			Assert.True(Driver.ClickButton("go", true));
			Assert.Equal(Server.Root + "/pressed", Driver.GetLocationUrl());
			Show("/captions", "<form method='post' action='/sent'><input name='r' value='w'><input type='submit' value='Send'></form>");
			Assert.True(Driver.ClickButtonWithValue("INPUT", "Send", true));
			Assert.Equal(1, Server.Count("POST /pressed q=v"));
			Assert.Equal(1, Server.Count("POST /sent r=w"));
		}

		[Fact]
		public void ClickButtonClicksAgainWhenTheWaitTimesOut()
		{
			Server.Pages["/slow"] = "never<title>answered</title>";
			Show("/retry", "<form method='post' action='/slow'><input type='submit' id='send'></form>");
			Assert.True(Driver.ClickButton("send", true));
			Assert.Equal(2, Server.Count("POST /slow"));
			Assert.Equal("answered", Driver.GetLocationName());
		}

		[Fact]
		public void FindsAndClicksLinks()
		{
			Show("/links", "<a href='/next'>Next page</a><h2><a href='/section'>Downloads</a></h2><a href='/zip'><img alt='Zip archive'></a>");
			Assert.True(Driver.ClickLink("NEXT", true));
			Assert.Equal(Server.Root + "/next", Driver.GetLocationUrl());
			Driver.GoBack(true);
			Assert.True(Driver.ClickExactLink("Downloads", true));
			Assert.Equal(Server.Root + "/section", Driver.GetLocationUrl());
			Driver.GoBack(true);
			Assert.True(Driver.ClickIconButtonLink("Downloads", "zip archive", true));
			Assert.Equal(Server.Root + "/zip", Driver.GetLocationUrl());
		}

		[Fact]
		public void LinkFiltersChooseTheLinkAndFalseWhenNoneFits()
		{
			Show("/filtered", LinkPage);
			Assert.False(Driver.ClickLink("Report 2030", false));
			Assert.False(Driver.ClickExactLink("report 2023", false));
			Assert.False(Driver.ClickIconButtonLink("Elsewhere", "report", false));
			Assert.False(Driver.ClickLinkWithFilter("report", "2030", false));
			Assert.False(Driver.ClickLinkWithoutFilter("report", "", false));
			Assert.True(Driver.ClickLinkWithFilter("report", "pdf", true));
			Assert.Equal(Server.Root + "/pdf/report-2025.html", Driver.GetLocationUrl());
			Show("/filtered", LinkPage);
			Assert.True(Driver.ClickLinkWithoutFilter("report", "2023", true));
			Assert.Equal(Server.Root + "/report-2024.html", Driver.GetLocationUrl());
			Show("/filtered", LinkPage);
			Assert.True(Driver.ClickLinkWithFilters("report", "2030", "2024", true));
			Assert.Equal(Server.Root + "/report-2024.html", Driver.GetLocationUrl());
			Show("/filtered", LinkPage);
			Assert.True(Driver.ClickLinkWithoutFilters("report", "2023", "2024", true));
			Assert.Equal(Server.Root + "/pdf/report-2025.html", Driver.GetLocationUrl());
		}

		[Fact]
		public void SavesTheBodyAsTextAndHtml()
		{
			Show("/save", "<p>Saved <b>text</b></p>");
			string sTextFile = Path.GetTempFileName();
			string sHtmlFile = Path.GetTempFileName();
			Driver.CreateTextFileFromDocument(sTextFile);
			Driver.CreateHtmlFileFromDocument(sHtmlFile);
			Assert.Equal("Saved text", File.ReadAllText(sTextFile));
			Assert.Equal("<p>Saved <b>text</b></p>", File.ReadAllText(sHtmlFile));
		}

		[Fact]
		public void BringsDropBoxesToTheirOptionAndFiresTheirEvent()
		{
			Show("/states", States);
			Assert.True(Driver.SetDropBoxSelectedValue("state", " cal ", false));
			Assert.Equal("California - Sacramento", Driver.SetDropBoxReturnValue("state", "Cal", false));
			Driver.FireEventForDropBox("state", "onchange", true);
			Assert.Equal(Server.Root + "/state?state=CA", Driver.GetLocationUrl());
			Show("/states-filtered", States);
			Assert.Equal("Colorado - Denver", Driver.SetDropBoxWithFilter("state", "co", "denver", false));
			Assert.Equal("Colorado - Denver", Driver.SetDropBoxWithFilters("state", "Co", "-", "Den", false));
		}

		[Fact]
		public void DropBoxCallsEndWhenNoOptionFits()
		{
			Show("/no-option", States);
			Assert.False(Driver.SetDropBoxSelectedValue("state", "Texas", false));
			Show("/no-option-text", States);
			Assert.Equal("", Driver.SetDropBoxReturnValue("state", "Texas", false));
			Show("/filter-at-start", States);
			Assert.Equal("", Driver.SetDropBoxWithFilter("state", "Cal", "Cal", false));
			Show("/blank-option", "<select name='pick'><option></option><option>Ohio - Columbus</option></select>");
			Assert.Equal("", Driver.SetDropBoxWithFilter("pick", "Ohio", "Col", false));
			Assert.Equal("", Driver.SetDropBoxWithFilters("pick", "Ohio", "Col", "-", false));
			Assert.False(Driver.SetDropBoxSelectedValue("pick", "Ohio", false));
		}

		[Fact]
		public void RunsScriptsAndCommands()
		{
			Show("/script", "<p id='p'>before</p>");
			Driver.ExecuteJavaScript("document.getElementById('p').textContent = 'after'", false);
			Assert.True(Driver.CheckPageForMessage("after"));
			Driver.ExecuteCommand("Refresh", true);
			Assert.True(Driver.CheckPageForMessage("before"));
			Assert.Equal(2, Server.Count("GET /script"));
			Driver.ExecuteJavaScript2("location.href = '/scripted'", true);
			Assert.Equal(Server.Root + "/scripted", Driver.GetLocationUrl());
		}

		[Fact]
		public void ClicksEveryCheckBoxNamed()
		{
			Show("/boxes", "<form action='/boxes-sent'><input type='checkbox' name='agree'><input type='checkbox' name='agree2' checked><input type='checkbox' name='other'><input id='box'></form>");
			Driver.CheckToClickCheckbox("agree", false);
			Driver.SubmitFormThatEditBoxIsIn("box");
			Assert.Equal(1, Server.Count("GET /boxes-sent?agree=on"));
		}

		[Fact]
		public void ChecksThePageForErrorsAndMessages()
		{
			Show("/check", "<p>Error: Account <i>Locked</i></p>");
			Assert.True(Driver.CheckPageForError("account locked"));
			Assert.False(Driver.CheckPageForError("timeout"));
			Assert.True(Driver.CheckPageForMessage("ERROR:"));
			Assert.False(Driver.CheckPageForMessage("Welcome"));
		}

		[Fact]
		public void HarvestsFileNamesAndLinks()
		{
			Show("/files", "<a href='/a.pdf'>a.pdf</a><a href='/b.csv'>b.csv</a><a href='/old-c.pdf'>old c.pdf</a><a href='/about'>About</a><b>bold d.pdf</b><b>draft e.pdf</b>" +
				"<a href='/x'>x.835</a><table><tr><td>0105</td></tr></table><p>Totals for the period</p><b>42</b>");
			string[] Types = { ".pdf", null };
			string[] Names = new string[3];
			string[] FileLinks = new string[3];
			Driver.GetFileNames(Names, Types);
			Assert.Equal(new string[] { "<a href=\"/a.pdf\">a.pdf</a>", "<a href=\"/old-c.pdf\">old c.pdf</a>", null }, Names);
			Driver.GetExactFileNames(Names, Types);
			Assert.Equal(new string[] { "a.pdf", "old c.pdf", null }, Names);
			Names = new string[3];
			Driver.GetFileNamesAndLinks(Names, FileLinks, new string[] { ".csv" });
			Assert.Equal(new string[] { "b.csv", null, null }, Names);
			Assert.Equal("<a href=\"/b.csv\">b.csv</a>", FileLinks[0]);
			Driver.GetFileNamesAndLinksWithFilter(Names, FileLinks, Types, "old");
			Assert.Equal("old c.pdf", Names[0]);
			Driver.GetFileNamesAndLinksWithoutFilter(Names, FileLinks, Types, "old");
			Assert.Equal("<a href=\"/a.pdf\">a.pdf</a>", FileLinks[0]);
			Names = new string[2];
			Driver.GetExclusiveFileNames(Names, Types, "OLD");
			Assert.Equal(new string[] { "<a href=\"/a.pdf\">a.pdf</a>", null }, Names);
			Driver.GetExactExclusiveFileNames(Names, Types, "old");
			Assert.Equal(new string[] { "a.pdf", null }, Names);
			Names = new string[2];
			Driver.GetFilteredFileNamesByAnchor(Names, Types, "a.pdf");
			Assert.Equal(new string[] { "old c.pdf", null }, Names);
			Driver.GetFilteredFileNamesByBoldText(Names, Types, "draft");
			Assert.Equal(new string[] { "bold d.pdf", null }, Names);
			Driver.GetFileNamesByAnchorAndRange(Names, new string[] { ".835" }, new string[] { "x" });
			Assert.Equal("x.835", Names[0]);
			Names = new string[2];
			Driver.GetFileNamesByTableAndRange(Names, new string[] { ".835" }, new string[] { "0105" });
			Assert.Equal(new string[] { "x.835", null }, Names);
			Assert.Equal("42", Driver.GetBoldTextContentsInParagraph("Totals"));
		}

		[Fact]
		public void HarvestNeedsTheTypePastTheStartAndStoresEachFit()
		{
			Show("/harvest-rules", "<a href='/q.pdf'>Q</a><a href='/r.pdf.csv'>R</a>");
			string[] Names = new string[4];
			Driver.GetFileNames(Names, new string[] { "<a", ".PDF", ".csv" });
			Assert.Equal(new string[] { "<a href=\"/q.pdf\">Q</a>", "<a href=\"/r.pdf.csv\">R</a>", "<a href=\"/r.pdf.csv\">R</a>", null }, Names);
			Assert.Equal("", Driver.GetBoldTextContentsInParagraph("Totals"));
		}

		[Fact]
		public void RangeHarvestPairsAnchorsWithRangeItemsAndCells()
		{
			Show("/ranges", "<a href='/x'>x.835</a><a href='/y'>y.835</a><table><tr><td>0105</td></tr></table><a href='/z'>z.835 0105 0106</a>");
			string[] Names = new string[3];
			Driver.GetFileNamesByTableAndRange(Names, new string[] { ".835" }, new string[] { "0105" });
			Assert.Equal(new string[] { "x.835", null, null }, Names);
			Names = new string[3];
			Driver.GetFileNamesByAnchorAndRange(Names, new string[] { ".835" }, new string[] { "0105", "0106", "0107" });
			Assert.Equal(new string[] { "z.835 0105 0106", "z.835 0105 0106", null }, Names);
		}

		[Fact]
		public void SubmitsFormsByNameLegendAndEditBox()
		{
			string sForms = "<form name='login' action='/login'><input name='user' value='ann'></form><form action='/bill' onsubmit='return false'><fieldset><legend>Billing</legend><input name='card' value='1'></fieldset></form>" +
				"<form method='post' action='/ship'><legend>billing</legend><input name='zip' value='2'></form><form action='/search'><input name='q' value='x'></form>";
			Show("/forms", sForms);
			Assert.True(Driver.SubmitFormByName("login", true));
			Assert.Equal(Server.Root + "/login?user=ann", Driver.GetLocationUrl());
			Driver.GoBack(true);
			Assert.True(Driver.SubmitFormByLegend("Billing", true));
			Assert.Equal(1, Server.Count("GET /bill?card=1"));
			Assert.Equal(1, Server.Count("POST /ship zip=2"));
			Show("/forms", sForms);
			Driver.SubmitFormThatEditBoxIsIn("q");
			Assert.Equal(Server.Root + "/search?q=x", Driver.GetLocationUrl());
		}

		[Fact]
		public void SetsAndSubmitsInNestedFrames()
		{
			Server.Pages["/inner"] = "<html><body><form name='ff' action='/frame-sent'><input name='box'></form></body></html>";
			Server.Pages["/outer"] = "<html><body><iframe name='inner' src='inner'></iframe></body></html>";
			Server.Pages["/frames"] = "<html><frameset><frame name='outer' src='/outer'></frameset></html>";
			Assert.True(Driver.NavigateToUrl(Server.Root + "/frames", true));
			ArrayList FrameList = new ArrayList { "outer", "inner" };
			Driver.EditBoxInFrameSet(FrameList, "box", "typed");
			Driver.FormInFrameSubmit(FrameList, "ff");
			for (int i = 0; (i < 50) && (Server.Count("GET /frame-sent?box=typed") == 0); i++)
				Thread.Sleep(100);
			Assert.Equal(1, Server.Count("GET /frame-sent?box=typed"));
			Assert.Equal(Server.Root + "/frames", Driver.GetLocationUrl());
		}

		[Fact]
		public void DownloadsAndUploadsFiles()
		{
			Server.Pages["/data.csv"] = "a,b\n1,2";
			string sFile = Path.GetTempFileName();
			Driver.DownloadFile(Server.Root + "/data.csv", sFile);
			Assert.Equal("a,b\n1,2", File.ReadAllText(sFile));
			Driver.UploadFile(Server.Root + "/upload", sFile);
			lock (Server.Received)
				Assert.Contains(Server.Received, s => s.StartsWith("POST /upload") && s.Contains("a,b\n1,2"));
		}
	}
}
