using System;
using System.Xml;
using TeltaTro;

namespace Example
{
	/// <summary>
	/// Does what a capture program does: opens a page, lists its file links of the types given
	/// and saves the page's text.
	/// Usage: Example URL TEXTFILE TYPE [TYPE ...]
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine("Usage: Example URL TEXTFILE TYPE [TYPE ...]");
				return 2;
			}
			string[] FileTypes = new string[args.Length - 2];
			Array.Copy(args, 2, FileTypes, 0, FileTypes.Length);

			XmlTextWriter CaptureLog = new XmlTextWriter("capture.xml", null);
			CaptureLog.Formatting = Formatting.Indented;
			CaptureLog.WriteStartElement("Capture");

			IeDriver Driver = new IeDriver();
			Driver.InitializeCaptureLog(CaptureLog);
			if (!Driver.NavigateToUrl(args[0], true))
			{
				Console.WriteLine("Could not load " + args[0]);
				Driver.Quit();
				return 1;
			}

			string[] FileNames = new string[100];
			string[] FileLinks = new string[100];
			Driver.GetFileNamesAndLinks(FileNames, FileLinks, FileTypes);
			for (int i = 0; (i < FileNames.Length) && (FileNames[i] != null); i++)
				Console.WriteLine(FileNames[i] + "\t" + FileLinks[i]);

			Driver.CreateTextFileFromDocument(args[1]);
			Driver.Quit();

			CaptureLog.WriteEndElement();
			CaptureLog.Close();
			return 0;
		}
	}
}
