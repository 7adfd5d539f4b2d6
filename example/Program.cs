// Does the desktop client's part: mono Example.exe HOST:PORT USUARIO
using System;
using KBiEdnfoBD;

class Program {
	static void Main(string[] args) {
		using (var servidor = new KBiEdnfo()) {
			// The first argument is the server as HOST:PORT, and the service name must match the
			// endpoint path the server opened.
			servidor.Set_Appserver(args[0], "KBiEdnfoWCF");
			object datosLogin;
			string error;
			// Login comes first, because the server answers with a fault to any other call made on
			// the session before ProgramLogin succeeds.
			Console.WriteLine("ProgramLogin: " + servidor.ProgramLogin(new object[] { args[1] }, out datosLogin, out error) + " " + error);
			Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
			int registros;
			object parametros = DBNull.Value, dueno = "";
			object datos = servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref dueno);
			Console.WriteLine("AS_GetRecords: " + datos + " RecsOut=" + registros);
			object filas;
			int resultado = servidor.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1", "1" }, out filas, out error);
			// The cast expects filas to be an object[], and the server echoes pDataIN back as
			// pDataOUT, so it holds the two strings sent.
			Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])filas));
		}
	}
}
