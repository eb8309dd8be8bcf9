/*
 * Compiles one C# source file into a library assembly on disk with the CodeDOM C# provider and
 * returns the compiler's messages as a string array, reporting success through the ref flag.
 * Deriving from MarshalByRefObject lets callers in another application domain use the instance by
 * reference. An exception anywhere in the build is caught and its text becomes the log.
 */
using System;
using System.Collections;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.IO;

namespace CompileScript
{
	public class CCompileScript : MarshalByRefObject
	{
		public string[] GenerateAssemblyFrom(string pathSource, string pathTarget, string pathTemp, bool bDebugInfo, string[] refAssemblies, ref bool bSuccess)
		{
			ArrayList arrlist = new ArrayList();
			// Cleared before the try, so a thrown exception or a failed compile leaves it false;
			// only the no-error branch sets it true.
			bSuccess = false;
			try
			{
				CSharpCodeProvider csr = new CSharpCodeProvider();
				CompilerParameters param = new CompilerParameters();
				param.CompilerOptions = "/target:library /optimize";

				param.GenerateInMemory = false;
				param.GenerateExecutable = false; // Class library dll
				param.IncludeDebugInformation = bDebugInfo;

				param.OutputAssembly = pathTarget;
				// False asks for the intermediate files in pathTemp to be deleted, which decides
				// which temp-file message is logged below.
				param.TempFiles = new TempFileCollection(pathTemp,false);

				foreach (var asmPath in refAssemblies)
				{
					param.ReferencedAssemblies.Add( asmPath );
				}

				// Compile code
				CompilerResults cresultsSource = csr.CompileAssemblyFromFile(param, pathSource);

				// Errors holds warnings as well as errors, so one warning alone takes this branch
				// and leaves bSuccess false.
				if (cresultsSource.Errors.Count > 0)
				{
					for (int i=0; i<cresultsSource.Output.Count; i++)
					{
						arrlist.Add( cresultsSource.Output[i] );
					}

					// Compile errors
					for (int i=0; i<cresultsSource.Errors.Count; i++)
					{
						arrlist.Add( cresultsSource.Errors[i].ToString() );
					}

				}
				else
				{
					bSuccess = true;
					// Success
					arrlist.Add( "Compiler returned with result code: " + cresultsSource.NativeCompilerReturnValue.ToString() );
					arrlist.Add( "Generated assembly name: " + cresultsSource.CompiledAssembly.FullName );

					if (cresultsSource.PathToAssembly == null)
					{
						arrlist.Add( "The assembly has been generated in memory." );
					}
					else
					{
						arrlist.Add( "Path to assembly: " + cresultsSource.PathToAssembly );
					}

					// Temporary files
					if (cresultsSource.TempFiles.KeepFiles == false)
					{
						arrlist.Add( "Temporary build files were deleted." );
					}
					else
					{
						arrlist.Add( "Temporary build files were not deleted." );
						System.Collections.IEnumerator tempEnum = cresultsSource.TempFiles.GetEnumerator();

						int i = 0;
						while (tempEnum.MoveNext())
						{
							arrlist.Add( "TempFile " + i.ToString() + ": " + (String)tempEnum.Current );
							i++;
						}
					}

				}

			}
			catch (Exception e)
			{
				arrlist.Add( e.ToString() );
			}

			// Every path adds at least one message, so the returned array is never empty.
			string[] resultlog = new string[arrlist.Count];
			for (int i=0; i<arrlist.Count; i++)
			{
				resultlog[i] = (String)arrlist[i];
			}
			return resultlog;
		}


	}
}
