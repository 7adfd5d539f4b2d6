/*
 * Runs the KBiEdnfo client against the KBiEdnfoServer service hosted in this process. The Servidor
 * fixture opens two hosts on free loopback ports, one normal and one whose login is slow. It also
 * redirects Console into a buffer, so tests can check what the server printed. Each test logs in
 * first, because the server's Llamada refuses every other call on a session until ProgramLogin has
 * set a user. Most checks compare the client's result with the line Llamada builds, which quotes
 * strings, brackets arrays and joins arguments with '; '.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KBiEdnfoBD;
using KBiEdnfoBD.ServiceReference;
using KBiEdnfoServer;
using Xunit;

/// The stand-in server, but its login answers after the client's one-minute send timeout.
public class ServidorLento : KBiEdnfoServidor, IKBiEdnfoWCF {
	/// <summary>
	/// Re-implementing the interface remaps only this member. Calls to ProgramLogin through
	/// IKBiEdnfoWCF sleep first and then run the inherited login, which still sets the session's
	/// user, while every other operation keeps the base implementation.
	/// </summary>
	int IKBiEdnfoWCF.ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
		Thread.Sleep(TimeSpan.FromSeconds(65));
		return ProgramLogin(pDataIN, out pDataOUT, out pStError);
	}
}

/// Hosts the stand-in server in-process on a free port and keeps what it prints.
public class Servidor : IDisposable {
	public readonly string Direccion;
	public readonly string DireccionLenta;
	public readonly StringWriter Registro = new StringWriter();
	private readonly ServiceHost host;
	private readonly ServiceHost hostLento;

	/// <summary>
	/// Listening on port 0 makes the OS pick an unused port, and stopping the listener at once
	/// frees it for Abrir to bind.
	/// </summary>
	private static int PuertoLibre() {
		var libre = new TcpListener(IPAddress.Loopback, 0);
		libre.Start();
		int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
		libre.Stop();
		return puerto;
	}

	public Servidor() {
		int puerto = PuertoLibre();
		// Console.SetOut is process-wide, so the lines the server prints from its service threads
		// land in Registro. Synchronized serialises writes from those threads.
		Console.SetOut(TextWriter.Synchronized(Registro));
		host = KBiEdnfoServidor.Abrir(puerto);
		Direccion = "localhost:" + puerto;
		puerto = PuertoLibre();
		hostLento = KBiEdnfoServidor.Abrir(puerto, typeof(ServidorLento));
		DireccionLenta = "localhost:" + puerto;
	}

	public void Dispose() {
		host.Close();
		// Abort tears the slow host down at once, while Close would wait, up to its close timeout,
		// for work in progress such as a login still sleeping.
		hostLento.Abort();
	}
}

public class KBiEdnfoTests : IClassFixture<Servidor>, IDisposable {
	private readonly Servidor servidor;
	/// <summary>
	/// Each test gets a fresh client and so a fresh session, and the server keeps the user per
	/// session, so no login carries over between tests.
	/// </summary>
	private readonly KBiEdnfo cliente = new KBiEdnfo();

	public KBiEdnfoTests(Servidor servidor) {
		this.servidor = servidor;
		cliente.Set_Appserver(servidor.Direccion, "KBiEdnfoWCF");
	}

	public void Dispose() {
		cliente.Dispose();
	}

	private void Login() {
		object datos;
		string error;
		Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
	}

	/// <summary>
	/// Registro holds output from every test sharing the fixture, so this shows only that the line
	/// was printed at some point, not that this test's call printed it.
	/// </summary>
	private void Recibio(string linea) {
		Assert.Contains(linea, servidor.Registro.ToString());
	}

	[Fact]
	public void ProgramLogin_SinUsuarioFalla_ConUsuarioDevuelveCero() {
		object datos;
		string error;
		// A blank name fails the server's IsNullOrWhiteSpace check, which returns 1 and sets the
		// error text.
		Assert.NotEqual(0, cliente.ProgramLogin(new object[] { " " }, out datos, out error));
		Assert.Equal("Falta el usuario en pDataIN[0]", error);
		Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
		Assert.Equal(new object[] { "ana", "clave" }, (object[])datos);
		// A login that times out is no success.
		using (var lento = new KBiEdnfo()) {
			lento.Set_Appserver(servidor.DireccionLenta, "KBiEdnfoWCF");
			// The slow host sleeps 65 s, and the test expects the client to report the timeout as
			// a nonzero result rather than throw.
			Assert.NotEqual(0, lento.ProgramLogin(new object[] { "ana" }, out datos, out error));
		}
	}

	[Fact]
	public void LecturasDelProveedor() {
		Login();
		int registros;
		object parametros = DBNull.Value, dueno = "d";
		// The expected line shows a null CommandText sent as '' and DBNull.Value sent as the
		// one-element array [''], so RecsOut, which the server sets to the length of Params, is 1.
		Assert.Equal("AS_GetRecords('dsp'; 5; 0; ''; ['']; 'd')", cliente.AS_GetRecords("dsp", 5, out registros, 0, null, ref parametros, ref dueno));
		Assert.Equal(1, registros);
		// The server returns Params as [''], yet the test expects parametros to read ""
		// afterwards.
		Assert.Equal("", parametros);
		parametros = new object[] { "a", "b", "c" };
		Assert.Equal("AS_GetRecords('dsp'; 5; 0; 'SELECT 1'; ['a', 'b', 'c']; 'd')", cliente.AS_GetRecords("dsp", 5, out registros, 0, "SELECT 1", ref parametros, ref dueno));
		// RecsOut counts the three elements of Params.
		Assert.Equal(3, registros);
		Assert.Equal("AS_GetProviderNames()", cliente.AS_GetProviderNames());
		Assert.Equal("AS_GetParams('dsp'; 'd')", cliente.AS_GetParams("dsp", ref dueno));
		Assert.Equal("AS_RowRequest('dsp'; 'fila'; 3; 'd')", cliente.AS_RowRequest("dsp", "fila", 3, ref dueno));
		Assert.Equal("AS_DataRequest('dsp'; [''])", cliente.AS_DataRequest("dsp", DBNull.Value));
		Assert.Equal("AS_DataRequest('dsp'; ['x', 'y'])", cliente.AS_DataRequest("dsp", new object[] { "x", "y" }));
	}

	[Fact]
	public void EscriturasDelProveedor() {
		Login();
		int errores;
		object dueno = "d", parametros = "p";
		// The server returns null, and the test expects the client to hand that back as
		// DBNull.Value.
		Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("dsp", "delta", -1, out errores, ref dueno));
		Assert.Equal(0, errores);
		Recibio("AS_ApplyUpdates('dsp'; 'delta'; -1; 'd')");
		cliente.AS_Execute("dsp", "DELETE FROM T", ref parametros, ref dueno);
		// AS_Execute leaves Params as sent, so it still reads "p".
		Assert.Equal("p", parametros);
		Recibio("AS_Execute('dsp'; 'DELETE FROM T'; 'p'; 'd')");
	}

	[Fact]
	public void Generic() {
		Login();
		object salida;
		// DBNull.Value is expected to arrive as [''], so Generic returns its length, 1, and echoes
		// that array back.
		Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
		Assert.Equal(new object[] { "" }, (object[])salida);
	}

	[Fact]
	public void BuscarFechaServidor() {
		Login();
		// Client and server share one process and clock, so the server's DateTime.Now should fall
		// within a minute of the test's.
		Assert.InRange((cliente.BuscarFechaServidor() - DateTime.Now).TotalMinutes, -1, 1);
	}

	[Fact]
	public void ActualizarSalidas() {
		Login();
		cliente.ActualizarSalidas("PRG01");
		Recibio("ActualizarSalidas('PRG01')");
	}

	[Fact]
	public void BuscarPathProgramaArreglo() {
		Login();
		object salida;
		cliente.BuscarPathProgramaArreglo(new object[] { "NM001" }, "x=1", "A", "ana", out salida);
		Assert.Equal(new object[] { "NM001" }, (object[])salida);
		Recibio("BuscarPathProgramaArreglo(['NM001']; 'x=1'; 'A'; 'ana')");
	}

	[Fact]
	public void GenerarRMT() {
		Login();
		// GenerarRMT returns the number of elements received, here 2.
		Assert.Equal(2, cliente.GenerarRMT(new object[] { "2026", "12" }));
	}

	[Fact]
	public void AsignaEmpresa() {
		Login();
		cliente.AsignaEmpresa(new object[] { "EMP07" });
		Recibio("AsignaEmpresa(['EMP07'])");
	}

	[Fact]
	public void EjecutarSQL() {
		Login();
		object salida;
		string error;
		Assert.Equal(2, cliente.EjecutarSQL(new object[] { "UPDATE T SET A = 1", "1" }, out salida, out error));
		Assert.Equal(new object[] { "UPDATE T SET A = 1", "1" }, (object[])salida);
		Assert.Equal("", error);
	}

	[Fact]
	public void Divipol() {
		Login();
		object salida;
		string error;
		Assert.Equal(1, cliente.Divipol(new object[] { "05001" }, out salida, out error));
		Assert.Equal(new object[] { "05001" }, (object[])salida);
	}

	[Fact]
	public void Errores_FallaDelServidorYTipoInvalido() {
		// No login has been made on this test's session, so Llamada throws a FaultException. The
		// test expects the client to surface it as a COMException carrying the fault text.
		var e = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
		Assert.Equal("Debe ejecutar ProgramLogin antes de BuscarFechaServidor", e.Message);
		Login();
		// A string where the contract takes object[] is expected to fail with a COMException whose
		// message names InvalidCastException.
		e = Assert.Throws<COMException>(() => cliente.GenerarRMT("no es arreglo"));
		Assert.Contains("InvalidCastException", e.Message);
	}

	[Fact]
	public void Dispose_CierraElCanal() {
		Login();
		// After this Dispose the channel is closed, so later calls are expected to fail. The
		// class's own Dispose then calls cliente.Dispose a second time, which must not throw.
		cliente.Dispose();
		Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
	}
}
