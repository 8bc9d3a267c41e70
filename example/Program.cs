// Plays the COM client's part: creates KFdTipre, connects, logs in, makes a few calls and releases
// it. Arguments: host port user.
using System;
using KFdTipreBD;

public static class Program
{
	public static void Main(string[] args)
	{
		KFdTipre server = new KFdTipre();
		server.Set_Appserver(args[0], args[1]);
		// parameters starts as DBNull.Value and ownerData as null; both are passed by ref, so
		// AS_GetRecords may replace them.
		object loginOut, parameters = DBNull.Value, ownerData = null, sqlOut;
		string error;
		int recsOut;
		Console.WriteLine("ProgramLogin: " + server.ProgramLogin(new object[] { args[2] }, out loginOut, out error) + " " + error);
		Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
		// Count -1 and Options 0 go through unchanged.
		object records = server.AS_GetRecords("Empleados", -1, out recsOut, 0, "select * from empleados", ref parameters, ref ownerData);
		Console.WriteLine("AS_GetRecords: " + Show(records) + " (" + recsOut + ")");
		Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "update empleados set activo = 1" }, out sqlOut, out error) + " " + Show(sqlOut) + " " + error);
		// After Dispose the tests expect any further call to raise a COMException.
		server.Dispose();
	}

	static string Show(object value)
	{
		object[] items = value as object[];
		// Show recurses into nested object arrays, so {1, {2, 3}} prints as [1, [2, 3]]; any other
		// value goes through Convert.ToString, which turns null into "".
		return items == null ? Convert.ToString(value) : "[" + string.Join(", ", Array.ConvertAll(items, Show)) + "]";
	}
}
