/*
 * Drives KFdTipre the way a COM client would, against a KFdTipreServer host listening on a free
 * loopback port. xUnit builds a new instance for each test, so every test gets its own port, host
 * and KFdTipre, and Dispose tears them down again. The helpers log in, read KFdTipre's private
 * channel field by reflection and restart the host on the same port to drop every server session.
 * The tests expect server answers and fault texts to reach the caller, and most calls to reconnect
 * and replay the login after a restart. AS_Execute, AS_DataRequest and ProgramLogin are expected
 * to report the failure instead.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdTipreBD;
using Xunit;

namespace KFdTipreBD.Tests
{
	/// <summary>Calls KFdTipre as a COM client does, against the stand-in server on a free port.</summary>
	public class KFdTipreTests : IDisposable
	{
		/// <summary>
		/// Text the tests expect after "System.TimeoutException" in the COMException message when a
		/// call is not retried after the host restarts.
		/// </summary>
		private const string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		private readonly int port;
		private ServiceHost host;
		private readonly KFdTipre server = new KFdTipre();

		public KFdTipreTests()
		{
			// Binding port 0 makes the OS pick a free port; stopping the listener releases it so
			// the host can bind it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			host = KFdTipreServer.Program.Start(port);
			server.Set_Appserver("localhost", port.ToString());
		}

		public void Dispose()
		{
			// KFdTipre is disposed before the host goes away; Abort closes the host at once
			// without waiting for open sessions.
			server.Dispose();
			host.Abort();
		}

		private int Login(string user, out object dataOut, out string error)
		{
			return server.ProgramLogin(new object[] { user }, out dataOut, out error);
		}

		private void Login()
		{
			object dataOut;
			string error;
			Assert.Equal(0, Login("ana", out dataOut, out error));
		}

		private ICommunicationObject Channel()
		{
			// Reads KFdTipre's private instance field "com" so a test can keep the old channel and
			// check its State after a reconnect.
			return (ICommunicationObject)typeof(KFdTipre).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
		}

		private void RestartServer()
		{
			// The host uses one StandInService per session, so restarting it on the same port
			// drops the user, company and provider state. The client's existing channel then
			// points at a session that no longer exists.
			host.Abort();
			host = KFdTipreServer.Program.Start(port);
		}

		[Fact]
		public void DisposeClosesTheChannel()
		{
			Login();
			server.Dispose();
			COMException e = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
			Assert.Contains("ObjectDisposedException", e.Message);
		}

		[Fact]
		public void ProgramLoginReturnsTheServersAnswer()
		{
			object dataOut;
			string error;
			Assert.Equal(0, Login("ana", out dataOut, out error));
			// The server returns the input array as pDataOUT, so dataOut holds { "ana" }.
			Assert.Equal(new object[] { "ana" }, (object[])dataOut);
			Assert.Equal(1, Login("", out dataOut, out error));
			Assert.Equal("Usuario vacio", error);
		}

		[Fact]
		public void GenericSendsDBNullAsAnEmptyString()
		{
			Login();
			object dataOut;
			Assert.Equal(2, server.Generic(new object[] { 7, "a" }, out dataOut));
			Assert.Equal(new object[] { 7, "a" }, (object[])dataOut);
			// DBNull.Value is expected to arrive as { "" }, so Generic returns its length, 1.
			Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
			Assert.Equal(new object[] { "" }, (object[])dataOut);
		}

		[Fact]
		public void BuscarFechaServidorReturnsTheServersDate()
		{
			// The server answers with DateTime.Now; one minute either side allows for a slow call.
			Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidasRaisesTheServersFaultText()
		{
			Login();
			server.ActualizarSalidas("KNOMINA");
			COMException e = Assert.Throws<COMException>(() => server.ActualizarSalidas(""));
			// The server's FaultException text is expected as the whole COMException message.
			Assert.Equal("Codigo de programa vacio", e.Message);
		}

		[Fact]
		public void BuscarPathProgramaArregloReturnsOnePathEachProgram()
		{
			Login();
			object dataOut;
			server.BuscarPathProgramaArreglo(new object[] { "KNOMINA", "KCONTA" }, "p=1", "ADM", "ana", out dataOut);
			// Each path is "/kactus/" + user type + "/" + user + "/" + program + ".exe?" + params.
			Assert.Equal(new object[] { "/kactus/ADM/ana/KNOMINA.exe?p=1", "/kactus/ADM/ana/KCONTA.exe?p=1" }, (object[])dataOut);
		}

		[Fact]
		public void GenerarRMTReturnsTheServersResult()
		{
			Login();
			// Only non-empty entries are counted: "2026" and "12" give 2.
			Assert.Equal(2, server.GenerarRMT(new object[] { "2026", "", "12" }));
		}

		[Fact]
		public void AsignaEmpresaIsSeenByEjecutarSQL()
		{
			Login();
			server.AsignaEmpresa(new object[] { "ACME" });
			object dataOut;
			string error;
			Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			// The server returns { sql, user, company }, so "ACME" shows that both calls ran in
			// the same server session.
			Assert.Equal(new object[] { "select 1", "ana", "ACME" }, (object[])dataOut);
		}

		[Fact]
		public void EjecutarSQLReturnsTheServersErrorText()
		{
			Login();
			object dataOut;
			string error;
			Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
			Assert.Equal("Sentencia SQL vacia", error);
		}

		[Fact]
		public void MidasReadsConvertTheirInput()
		{
			Login();
			int recsOut;
			object ownerData = null, parameters = DBNull.Value;
			// A null CommandText joins as nothing, so "Empleados: " + "" + " " + "['']" gives two
			// spaces. DBNull.Value is expected to go out as { "" }, and the ref argument is
			// expected to come back as "".
			Assert.Equal("Empleados:  ['']", server.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData));
			Assert.Equal("", parameters);
			parameters = 5;
			// A scalar 5 is expected to be sent as a one-element array, shown as [5].
			Assert.Equal("Empleados: select * [5]", server.AS_GetRecords("Empleados", -1, out recsOut, 0, "select *", ref parameters, ref ownerData));
			parameters = new object[] { 5, "x" };
			Assert.Equal("Cargos: select * [5, 'x']", server.AS_GetRecords("Cargos", -1, out recsOut, 0, "select *", ref parameters, ref ownerData));
			// RecsOut is the length of the array sent; the server's Show quotes strings, so "x"
			// appears as 'x'.
			Assert.Equal(2, recsOut);
			Assert.Equal("", parameters);
			// AS_GetParams returns the last Params stored for that provider.
			Assert.Equal("[5, 'x']", server.AS_GetParams("Cargos", ref ownerData));
			// Providers are listed in the order of their first call.
			Assert.Equal("Empleados,Cargos", server.AS_GetProviderNames());
			Assert.Equal("fila", server.AS_RowRequest("Cargos", "fila", 1, ref ownerData));
			Assert.Equal("['']", server.AS_DataRequest("Cargos", DBNull.Value));
			// A non-array Data is expected to raise InvalidCastException, not COMException.
			Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Cargos", "x"));
		}

		[Fact]
		public void MidasWritesReachTheServer()
		{
			Login();
			int errorCount;
			object ownerData = null, parameters = null;
			// The server returns null for an accepted delta; the client is expected to see
			// DBNull.Value.
			Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", "delta", 0, out errorCount, ref ownerData));
			Assert.Equal(0, errorCount);
			Assert.Equal("Delta vacio para Cargos", server.AS_ApplyUpdates("Cargos", "", 0, out errorCount, ref ownerData));
			Assert.Equal(1, errorCount);
			server.AS_Execute("Cargos", "exec cierre", ref parameters, ref ownerData);
			// The server writes OwnerData, and the new value is expected back through the ref
			// argument.
			Assert.Equal("Ejecutado: exec cierre", ownerData);
		}

		[Fact]
		public void RetriedCallsReconnectAndLogInAgain()
		{
			Login();
			object dataOut, ownerData = null, parameters = DBNull.Value;
			string error;
			int count;
			ICommunicationObject dropped = Channel();
			RestartServer();
			Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			Assert.Equal(CommunicationState.Closed, dropped.State);
			// "ana" in the result shows the login was replayed on the new session, since the
			// server refuses calls before a login. Company is null because the new session never
			// saw AsignaEmpresa.
			Assert.Equal(new object[] { "select 1", "ana", null }, (object[])dataOut);
			RestartServer();
			// Each restart drops the session again, and each of these calls is expected to
			// reconnect on its own.
			Assert.Equal("Cargos: q ['']", server.AS_GetRecords("Cargos", -1, out count, 0, "q", ref parameters, ref ownerData));
			RestartServer();
			Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", "delta", 0, out count, ref ownerData));
		}

		[Fact]
		public void ARefusedReplayRaisesTheLoginError()
		{
			object dataOut;
			string error;
			// The empty name is refused, so the server session never gets a user.
			Assert.Equal(1, Login("", out dataOut, out error));
			RestartServer();
			COMException e = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			// Replaying the refused login is expected to surface its error text, not the server's
			// "not logged in" fault.
			Assert.Equal("Usuario vacio", e.Message);
		}

		[Fact]
		public void AS_ExecuteIsNotRetried()
		{
			Login();
			object ownerData = null, parameters = null;
			RestartServer();
			COMException e = Assert.Throws<COMException>(() => server.AS_Execute("Cargos", "exec", ref parameters, ref ownerData));
			Assert.Equal("System.TimeoutException" + InactivityMessage, e.Message);
			// ownerData stays null, which shows the server never ran the command.
			Assert.Null(ownerData);
		}

		[Fact]
		public void AS_DataRequestRaisesTheInactivityMessageOnATimeout()
		{
			Login();
			RestartServer();
			COMException e = Assert.Throws<COMException>(() => server.AS_DataRequest("Cargos", DBNull.Value));
			Assert.Equal("System.TimeoutException" + InactivityMessage, e.Message);
		}

		[Fact]
		public void ProgramLoginReturnsZeroWhenTheConnectionFails()
		{
			Login();
			RestartServer();
			object dataOut;
			string error;
			Assert.Equal(0, Login("ana", out dataOut, out error));
			// Instead of raising, login is expected to return 0, with dataOut 0 and the failure
			// text in error.
			Assert.Equal(0, dataOut);
			Assert.NotEmpty(error);
		}
	}
}
