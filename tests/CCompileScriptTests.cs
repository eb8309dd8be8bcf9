/*
 * Tests write C# source into a temporary folder, compile it with
 * CCompileScript.GenerateAssemblyFrom and check the returned log lines and the success flag passed
 * by ref. Each test goes through Compile, except the missing-file case, which calls the method
 * directly. One test runs the compiler through a proxy in a second application domain.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using Xunit;

namespace CompileScript.Tests
{
	public class CCompileScriptTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder, whose name
		/// starts with a brace.
		/// </summary>
		string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "{" + Path.GetRandomFileName())).FullName;
		bool bSuccess;

		string[] Compile(CCompileScript compiler, string name, string code, string[] refAssemblies)
		{
			File.WriteAllText(Path.Combine(dir, name + ".cs"), code);
			// Setting the flag to true first means any false result was set by
			// GenerateAssemblyFrom.
			bSuccess = true;
			return compiler.GenerateAssemblyFrom(Path.Combine(dir, name + ".cs"), Path.Combine(dir, name + ".dll"), dir, true, refAssemblies, ref bSuccess);
		}

		[Fact]
		public void CompilesLibraryWithReferencesAndDebugInfo()
		{
			string[] log = Compile(new CCompileScript(), "Xml", "public class C { public System.Xml.XmlDocument d = new System.Xml.XmlDocument(); }", new[] { "System.Xml.dll" });
			string dll = Path.Combine(dir, "Xml.dll");
			Assert.True(bSuccess);
			Assert.Equal(new[] { "Compiler returned with result code: 0", "Generated assembly name: Xml, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", "Path to assembly: " + dll, "Temporary build files were deleted." }, log);
			// Passing true for the debug argument is expected to leave an .mdb file beside the
			// DLL.
			Assert.True(File.Exists(dll + ".mdb"));
		}

		[Fact]
		public void ErrorsAndWarningsFail()
		{
			string[] log = Compile(new CCompileScript(), "Bad", "class C { int x = ; }", new string[0]);
			Assert.False(bSuccess);
			Assert.Contains(log, l => l.StartsWith("/usr/bin/mcs"));
			Assert.Contains(Path.Combine(dir, "Bad.cs") + "(1,18) : error CS1525: Unexpected symbol `;'", log);
			Assert.False(File.Exists(Path.Combine(dir, "Bad.dll")));

			log = Compile(new CCompileScript(), "Warn", "class C { void M() { int x = 1; } }", new string[0]);
			// A warning alone, with no error, still makes the flag false.
			Assert.False(bSuccess);
			Assert.Contains(log, l => l.Contains("warning CS0219"));
		}

		[Fact]
		public void CompilesThroughProxyInAnotherDomain()
		{
			AppDomain domain = AppDomain.CreateDomain("Compile");
			CCompileScript proxy = (CCompileScript)domain.CreateInstanceFromAndUnwrap(typeof(CCompileScript).Assembly.Location, typeof(CCompileScript).FullName);
			Assert.True(RemotingServices.IsTransparentProxy(proxy));
			Assert.Contains("Path to assembly: " + Path.Combine(dir, "Remote.dll"), Compile(proxy, "Remote", "class R {}", new string[0]));
			Assert.True(bSuccess);
			// The compiled assembly must not be loaded into the test's own domain.
			Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "Remote");
			AppDomain.Unload(domain);
		}

		[Fact]
		public void ExceptionGivesFalseAndItsText()
		{
			bSuccess = true;
			string[] log = new CCompileScript().GenerateAssemblyFrom(Path.Combine(dir, "Missing.cs"), Path.Combine(dir, "Missing.dll"), dir, false, new string[0], ref bSuccess);
			Assert.False(bSuccess);
			Assert.StartsWith("System.IO.FileNotFoundException", Assert.Single(log));

			// A null reference list gives a single exception line in the log instead of a throw.
			log = Compile(new CCompileScript(), "Null", "class C {}", null);
			Assert.False(bSuccess);
			Assert.StartsWith("System.NullReferenceException", Assert.Single(log));
		}
	}
}
