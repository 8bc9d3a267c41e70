/*
 * Exposes a remote WCF service to COM clients. Each public method, whether a Midas.IAppServer
 * provider call or an IKFdTipre operation, turns COM-style arguments into the object arrays the
 * IKFdTipreWCF contract expects and forwards them over the channel held in com. Set_Appserver must
 * run first to create that channel. ProgramLogin records its input so that InicializaServer can
 * rebuild the channel from the stored host and port and repeat the login. On communication or
 * timeout errors some methods reconnect and retry once, while others report a COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KFdTipreBD.ServiceReference;
namespace KFdTipreBD
{
	[ComVisibleAttribute(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("96ECC616-258B-42C1-BAE3-287B8DC78F69")]
	[ProgId("KFdTipreBD.KFdTipre")]
	public class KFdTipre : IKFdTipre, Midas.IAppServer, IDisposable
	{

		/// <summary>
		/// This is replaced as a whole by Set_Appserver, including during a reconnect, and the old
		/// channel is then closed, or aborted when it is faulted.
		/// </summary>
		IKFdTipreWCF com;
		/// <summary>
		/// Appended after the exception type name when a communication or timeout failure is
		/// reported without reconnecting, in place of the underlying exception message.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// Last input passed to ProgramLogin, kept so InicializaServer can repeat the login after
		/// rebuilding the channel. It is stored even when that login then fails.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// These two receive the outputs of the login repeated by InicializaServer. Only g_Txterror
		/// is read, as the COMException text when that login returns 1.
		/// </summary>
		private object g_data_out;
		private string g_Txterror;
		/// <summary>
		/// Host and port last given to Set_Appserver, reused by InicializaServer to build a fresh
		/// channel.
		/// </summary>
		private string g_host;
		private string g_port;

		/// <summary>
		/// Leaves com null, so Set_Appserver must be called before any forwarding method. Until
		/// then every com call throws NullReferenceException, which the catch-all handlers wrap in
		/// a COMException.
		/// </summary>
		public KFdTipre(){
		}

		/// <summary>
		/// Reconnects by rebuilding the channel and replaying the stored login, after which the
		/// caller retries its request on the new com. A login result of 1 aborts with the server's
		/// error text. ProgramLogin reports communication and timeout failures as 0, so those do
		/// not stop the retry here.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_host, g_port);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1){
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				// A null result becomes DBNull.Value, so the COM caller receives a null variant
				// rather than an empty one.
				object V = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (V == null)
				{
					return DBNull.Value;
				}
				else
				{
					return V;
				}
			}
			catch (FaultException ex)
			{
				// FaultException derives from CommunicationException, so this handler must stay
				// ahead of the next one in every method. Otherwise server faults would trigger a
				// reconnect instead of being reported.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Reconnect and retry once. An exception from InicializaServer or from the retried
				// call is thrown inside this catch block, so the handlers below do not wrap it.
				InicializaServer();
				object V = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (V == null)
				{
					return DBNull.Value;
				}
				else
				{
					return V;
				}
			}
			catch (TimeoutException ex)
			{
				// Unlike most methods here, a timeout also reconnects and retries rather than
				// reporting the inactivity message.
				InicializaServer();
				object V = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (V == null)
				{
					return DBNull.Value;
				}
				else
				{
					return V;
				}
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}

		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// Normalises the COM arguments: a null CommandText becomes an empty string, and Params
			// is always sent as an object array. For example, DBNull becomes "" and is then
			// wrapped, so the server receives { "" }. Any other non-array value is wrapped the
			// same way, while an object[] is passed as is.
			if (CommandText == null)
			{
				CommandText = "";
			}
			if (Params is DBNull)
			{
				Params = "";
			}

			object[] P;
			if ((Params is object[]) && !(Params is DBNull))
			{
				P = (object[])Params;
			}
			else
			{
				P = new object[1];
				P[0] = Params;
			}

			try
			{
				object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
				// Params is reset to an empty string after the call, so values the server writes
				// back into P are not returned to the COM caller.
				Params = "";
				return records;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
				Params = "";
				return records;
			}
			catch (TimeoutException ex)
			{
				InicializaServer();
				object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P, ref OwnerData);
				Params = "";
				return records;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] P;
			// Data must be DBNull, null or an object[]. Any other value fails this cast before the
			// try, so its InvalidCastException reaches the caller unwrapped. Null passes through
			// as a null array, and DBNull becomes { "" }.
			if (!(Data is DBNull))
			{
				P = (object[])Data;
			}
			else
			{
				P = new object[1];
				P[0] = "";
			}

			try
			{
				return com.AS_DataRequest(ProviderName, P);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, P);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// AS_Execute is the only AS_ method that does not reconnect on a
				// CommunicationException. The error is reported with its own message. Params and
				// OwnerData are passed by reference, so values returned by the server flow back to
				// the caller.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public Int32 ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError)
		{
			try
			{
				// Saved before the cast and the remote call, so InicializaServer can replay
				// exactly this input later, even if this attempt fails.
				g_data_in = p_data_in;
				Object[] dataIn = (Object[])p_data_in;
				object[] dataOut;
				int v = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
				p_data_out = dataOut;
				return v;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Communication and timeout failures are returned rather than thrown: the result
				// is 0, p_data_out holds the boxed integer 0, and p_txtError carries the exception
				// message.
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (TimeoutException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}

		public Int32 Generic(System.Object pDataIN, out System.Object pDataOUT)
		{
			Object[] P;
			// DBNull is sent as { "" }. Any other value must be an object[], because this cast
			// runs before the try and its exception is not wrapped.
			if (pDataIN is DBNull)
			{
				P = new object[1];
				P[0] = "";
			}
			else
			{
				P = (Object[])pDataIN;
			}

			try
			{
				object[] dataOut;
				int v = com.Generic(P, out dataOut);
				pDataOUT = dataOut;
				return v;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Generic never reconnects; communication and timeout failures both report the
				// inactivity message.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public System.DateTime BuscarFechaServidor()
		{
			try
			{
				return com.BuscarFechaServidor();
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// From here on, the type name is separated from the text by two spaces, unlike in
				// the AS_ methods above.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void ActualizarSalidas(System.String pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void BuscarPathProgramaArreglo(System.Object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out System.Object pDataOUT)

		{

			try
			{
				// The cast is inside the try, so a non-array argument becomes a COMException
				// naming InvalidCastException. The same holds in GenerarRMT, AsignaEmpresa and
				// EjecutarSQL.
				object[] P = (Object[])pArrPrograma;

				object[] dataOut;
				com.BuscarPathProgramaArreglo(P, pStParams, pStTipUsua, pStCodUsua, out dataOut);
				pDataOUT = dataOut;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public Int32 GenerarRMT(System.Object pDataIN)
		{
			try
			{
				object[] P = (Object[])pDataIN;

				return com.GenerarRMT(P);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void AsignaEmpresa(System.Object pDataIN)
		{
			try
			{
				object[] P = (Object[])pDataIN;

				com.AsignaEmpresa(P);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public Int32 EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out System.String pStError)
		{
			try
			{
				object[] P = (Object[])pDataIN;
				object[] dataOut;
				int v = com.EjecutarSQL(P, out dataOut, out pStError);
				pDataOUT = dataOut;
				return v;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// Repeats the whole call, including the cast, on the new channel, so pDataOUT and
				// pStError come only from this retry.
				InicializaServer();
				object[] P = (Object[])pDataIN;
				object[] dataOut;
				int v = com.EjecutarSQL(P, out dataOut, out pStError);
				pDataOUT = dataOut;
				return v;
			}
			catch (TimeoutException ex)
			{
				InicializaServer();
				object[] P = (Object[])pDataIN;
				object[] dataOut;
				int v = com.EjecutarSQL(P, out dataOut, out pStError);
				pDataOUT = dataOut;
				return v;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		/// <summary>
		/// Stores the host (valueA) and port (valueB) so InicializaServer can rebuild the same channel
		/// later. The previous channel is released once the new one is built.
		/// </summary>
		public void Set_Appserver(string valueA, string valueB) {
			this.g_host = valueA;
			this.g_port = valueB;
			// The new channel is built before the old one is released. If construction throws, com
			// still refers to the previous channel, although g_host and g_port already hold the
			// new values.
			IKFdTipreWCF channel = new ServiceWrapper<IKFdTipreWCF>(valueA, valueB).Channel;
			// Dispose acts on com, which still holds the previous channel at this point. Calling
			// it after the assignment would close the channel just created.
			Dispose();
			this.com = channel;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		public void Dispose()
		{
			if (this.com != null)
			{
				// Close throws on a faulted WCF channel, so a faulted channel is aborted instead.
				// Dispose leaves com set, so the closed channel stays referenced until
				// Set_Appserver replaces it.
				if (((IClientChannel)this.com).State == CommunicationState.Faulted)
				{
					((IClientChannel)this.com).Abort();
				}
				else
				{
					((IClientChannel)this.com).Close();
				}
			}
		}
	}
}
