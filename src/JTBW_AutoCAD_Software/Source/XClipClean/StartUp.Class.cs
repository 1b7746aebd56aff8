/*
 * Hooks the plug-in into the host's load cycle: when the host calls Initialize, shared assemblies
 * are patched into the current domain, then the helper libraries and the license object are set
 * up. The license object is kept in a static field that the command code reads on every run, so
 * Init must run before any command. A banner built from the executing assembly's product name,
 * version and company is printed only when a document is open.
 */
using System;
using System.Reflection;
using Bricscad.ApplicationServices;
using Microsoft.VisualBasic.ApplicationServices;
using BellaVio.My;
using Strings;

namespace BellaVio
{
public class StartUp_Class_0 : Teigha.Runtime.IExtensionApplication
{
	public StartUp_Class_0()
	{
	}

	public void Initialize()
	{
		// Runs before Init, so the patching of the current domain is done before any helper or
		// license type is touched.
		LoadSharedAssemblies.LoadSharedDlls.Patch(AppDomain.CurrentDomain, Assembly.GetExecutingAssembly());
		StartUp_Class_1.Init();
	}

	public void Terminate()
	{
	}
}

public class StartUp_Class_1
{
	internal static FENROTOR_World.License license;

	public StartUp_Class_1()
	{

	}

	public static void Terminate()
	{

	}

	/// <summary>
	/// Initializes the function.
	/// </summary>
	public static void Init()
	{
		InitializeLicense();
		// The banner is written through ThisEditor, so it is printed only when ThisDocument
		// returns a document; at load time there may be none.
		if (JTBW_AutoCAD.Commons1.ThisDocument() != null)
			ShowLicenseInfo();
	}

	/// <summary>
	/// Prints the initial message to the command line.
	/// </summary>
	internal static void ShowLicenseInfo()
	{
		JTBW_AutoCAD.Commons1.ThisEditor().WriteMessage(StringTable.GetString0() + GetAssemblyInfo().ProductName + StringTable.GetString1() + GetAssemblyInfo().Version.ToString() + StringTable.GetString2() + GetAssemblyInfo().CompanyName + StringTable.GetString3());
	}

	/// <summary>
	/// Activates the APIs. Makes the assembly functions available for use.
	/// </summary>
	internal static void InitializeLicense()
	{
		// Every helper library is activated with the same string before the license object is
		// built; the license is created last and kept in license for the commands to read.
		Toolbox.Commons1.Activate(StringTable.GetString4());
		JTBW_AutoCAD.Commons1.Activate(StringTable.GetString4());
		JTBW_AutoCAD.Commons2.Activate(StringTable.GetString4());
		JTBW_AutoCAD.Geometry.Geo1.Activate(StringTable.GetString4());
		license = FENROTOR_World.License.NewLicense(new FENROTOR_World.LicenseOptions() { AppPath = MyProject.Application.Info.DirectoryPath, iCode = StringTable.GetString5(), ProductName = StartUp_Class_1.GetAssemblyInfo().ProductName, ProductVersion = StartUp_Class_1.GetAssemblyInfo().Version, AcadAppCOM = Application.AcadApplication, SpecialKey = StringTable.GetString6(), TrialMode = FENROTOR_World.License.TrialMode.FiveActivation }, StringTable.GetString4());
	}

	/// <summary>
	/// Gets the assembly information.
	/// </summary>
	/// <returns>An Assembly Information object</returns>
	internal static AssemblyInfo GetAssemblyInfo()
	{
		return new AssemblyInfo( Assembly.GetExecutingAssembly() );
	}
}
}
