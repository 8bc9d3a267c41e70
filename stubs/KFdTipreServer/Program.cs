// Stand-in for the application server behind IKFdTipreWCF, a whole back end that can't be had
// here. Each session gets its own StandInService; its answers come from the call's input and the
// session's state. It runs no SQL and reaches no database. Mono's WCF ignores ServiceKnownType on
// synchronous operations, so an object result is always a plain value: arrays come back as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdTipreBD.ServiceReference;

namespace KFdTipreServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class StandInService : IKFdTipreWCF
	{
		private string user;
		private string company;
		private string lastExit;
		private readonly List<string> providers = new List<string>();
		private readonly Dictionary<string, object[]> paramsByProvider = new Dictionary<string, object[]>();

		private static string Show(object[] values)
		{
			return "[" + string.Join(", ", values.Select(v => v is string ? "'" + v + "'" : Convert.ToString(v))) + "]";
		}

		/// <summary>Refuses a session that has not logged in, and notes the provider asked for.</summary>
		private void Check(string providerName = null)
		{
			if (user == null)
			{
				throw new FaultException("Sesion sin ingreso: llame ProgramLogin primero");
			}
			if (providerName != null && !providers.Contains(providerName))
			{
				providers.Add(providerName);
			}
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
			pDataOUT = null;
			if (string.IsNullOrEmpty(name))
			{
				pStError = "Usuario vacio";
				return 1;
			}
			user = name;
			pDataOUT = pDataIN;
			pStError = "";
			return 0;
		}

		public DateTime BuscarFechaServidor()
		{
			return DateTime.Now;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Check();
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Check(ProviderName);
			paramsByProvider[ProviderName] = Params;
			RecsOut = Params.Length;
			return ProviderName + ": " + CommandText + " " + Show(Params);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Check(ProviderName);
			object[] sent;
			return paramsByProvider.TryGetValue(ProviderName, out sent) ? Show(sent) : null;
		}

		public object AS_GetProviderNames()
		{
			Check();
			return string.Join(",", providers);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Check(ProviderName);
			return Row;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Check(ProviderName);
			return Show(Data);
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Check(ProviderName);
			if (Delta == null || Delta as string == "")
			{
				ErrorCount = 1;
				return "Delta vacio para " + ProviderName;
			}
			ErrorCount = 0;
			return null;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Check(ProviderName);
			OwnerData = "Ejecutado: " + CommandText;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Check();
			company = Convert.ToString(pDataIN[0]);
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Check();
			if (string.IsNullOrEmpty(pStCodProg))
			{
				throw new FaultException("Codigo de programa vacio");
			}
			lastExit = pStCodProg;
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Check();
			pDataOUT = pArrPrograma.Select(p => (object)("/kactus/" + pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe?" + pStParams)).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Check();
			return pDataIN.Count(v => !string.IsNullOrEmpty(Convert.ToString(v)));
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Check();
			string sql = Convert.ToString(pDataIN[0]);
			pDataOUT = null;
			if (sql == "")
			{
				pStError = "Sentencia SQL vacia";
				return 1;
			}
			pDataOUT = new object[] { sql, user, company };
			pStError = "";
			return 0;
		}
	}

	public static class Program
	{
		/// <summary>Opens the stand-in at net.tcp://localhost:{port}/IKFdTipreWCF, where ServiceWrapper connects.</summary>
		public static ServiceHost Start(int port)
		{
			ServiceHost host = new ServiceHost(typeof(StandInService));
			host.AddServiceEndpoint(typeof(IKFdTipreWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKFdTipreWCF");
			host.Open();
			return host;
		}

		public static void Main(string[] args)
		{
			Start(int.Parse(args[0]));
			Console.WriteLine("Stand-in server on port " + args[0] + "; Ctrl+C stops it");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
