using System;

namespace CompileScript
{
	/// <summary>
	/// Arguments: source.cs target.dll tempFolder [reference assemblies...]. Compiles the script
	/// through a proxy to CCompileScript in a new application domain, then unloads that domain.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			AppDomain domain = AppDomain.CreateDomain("CompileScript");
			CCompileScript compiler = (CCompileScript)domain.CreateInstanceFromAndUnwrap(typeof(CCompileScript).Assembly.Location, typeof(CCompileScript).FullName);

			string[] refAssemblies = new string[args.Length - 3];
			Array.Copy(args, 3, refAssemblies, 0, refAssemblies.Length);

			bool bSuccess = false;
			string[] resultlog = compiler.GenerateAssemblyFrom(args[0], args[1], args[2], true, refAssemblies, ref bSuccess);
			foreach (string line in resultlog)
			{
				Console.WriteLine(line);
			}
			Console.WriteLine(bSuccess);

			AppDomain.Unload(domain);
		}
	}
}
