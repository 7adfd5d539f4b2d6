// Plain stand-in for the application server, which is not ours and is not rebuilt here. It hosts
// the IKBiEdnfoWCF contract over net.tcp, one instance per session, prints each call it receives
// and answers from what it was sent. Usage: mono KBiEdnfoServer.exe PORT
using System;
using System.ServiceModel;
using System.Threading;
using KBiEdnfoBD.ServiceReference;

namespace KBiEdnfoServer {
// Mono sends a FaultException's text to the client only with IncludeExceptionDetailInFaults.
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
public class KBiEdnfoServidor : IKBiEdnfoWCF {
	private string usuario;

	public static void Main(string[] args) {
		Abrir(int.Parse(args[0]));
		Console.WriteLine("KBiEdnfoServer escuchando en net.tcp://localhost:" + args[0] + "/KBiEdnfoWCF");
		Thread.Sleep(Timeout.Infinite);
	}

	public static ServiceHost Abrir(int puerto, Type servicio = null) {
		var host = new ServiceHost(servicio ?? typeof(KBiEdnfoServidor));
		host.AddServiceEndpoint(typeof(IKBiEdnfoWCF), new NetTcpBinding(SecurityMode.None),
			"net.tcp://localhost:" + puerto + "/KBiEdnfoWCF");
		host.Open();
		return host;
	}

	private static string Texto(object valor) {
		object[] arreglo = valor as object[];
		if (arreglo != null) {
			return "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
		}
		return valor is string ? "'" + valor + "'" : Convert.ToString(valor);
	}

	// Imprime la llamada, exige el login previo y devuelve la línea impresa.
	private string Llamada(string operacion, params object[] valores) {
		string linea = operacion + "(" + string.Join("; ", Array.ConvertAll(valores, Texto)) + ")";
		Console.WriteLine(linea);
		if (usuario == null && operacion != "ProgramLogin") {
			throw new FaultException("Debe ejecutar ProgramLogin antes de " + operacion);
		}
		return linea;
	}

	private static int Cuenta(object[] arreglo) {
		return arreglo == null ? 0 : arreglo.Length;
	}

	public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
		Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
		ErrorCount = 0;
		return null;
	}

	public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
		RecsOut = Cuenta(Params);
		return Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
	}

	public object AS_DataRequest(string ProviderName, object[] Data) {
		return Llamada("AS_DataRequest", ProviderName, Data);
	}

	public object AS_GetProviderNames() {
		return Llamada("AS_GetProviderNames");
	}

	public object AS_GetParams(string ProviderName, ref object OwnerData) {
		return Llamada("AS_GetParams", ProviderName, OwnerData);
	}

	public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
		return Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
	}

	public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
		Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
	}

	public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
		Llamada("ProgramLogin", (object)pDataIN);
		string nombre = Cuenta(pDataIN) == 0 ? null : Convert.ToString(pDataIN[0]);
		if (string.IsNullOrWhiteSpace(nombre)) {
			pDataOUT = null;
			pStError = "Falta el usuario en pDataIN[0]";
			return 1;
		}
		usuario = nombre;
		pDataOUT = pDataIN;
		pStError = "";
		return 0;
	}

	public int Generic(object[] pDataIN, out object[] pDataOUT) {
		Llamada("Generic", (object)pDataIN);
		pDataOUT = pDataIN;
		return Cuenta(pDataIN);
	}

	public DateTime BuscarFechaServidor() {
		Llamada("BuscarFechaServidor");
		return DateTime.Now;
	}

	public void ActualizarSalidas(string pStCodProg) {
		Llamada("ActualizarSalidas", pStCodProg);
	}

	public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
		Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
		pDataOUT = pArrPrograma;
	}

	public int GenerarRMT(object[] pDataIN) {
		Llamada("GenerarRMT", (object)pDataIN);
		return Cuenta(pDataIN);
	}

	public void AsignaEmpresa(object[] pDataIN) {
		Llamada("AsignaEmpresa", (object)pDataIN);
	}

	public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
		Llamada("EjecutarSQL", (object)pDataIN);
		pDataOUT = pDataIN;
		pStError = "";
		return Cuenta(pDataIN);
	}

	public int Divipol(object[] pDataIn, out object[] pDataOut, out string pStError) {
		Llamada("Divipol", (object)pDataIn);
		pDataOut = pDataIn;
		pStError = "";
		return Cuenta(pDataIn);
	}
}
}
