/*
 * Exposes a COM class that forwards each call from a COM client to a session-based WCF channel and
 * turns WCF failures into COMException. Set_Appserver must run first, since it stores two values
 * and builds the channel from them. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel and log in again. The AS_ methods except AS_Execute react to a
 * CommunicationException by doing that and retrying once. The other methods report a lost
 * connection as the inactivity message. Arguments typed object are cast to object[] or wrapped in
 * a one-element array, and DBNull is replaced with an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KBiEdnfoBD.ServiceReference;
namespace KBiEdnfoBD { 
/// <summary>
///Documentación del servidor KBiEdnfoBD
/// </summary>
[Guid("B483B83E-F108-4F94-BB9A-0B6EDBE34E3D"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KBiEdnfoBD.KBiEdnfo")]
public class KBiEdnfo : IKBiEdnfo, IAppServer, IDisposable {
	/// <summary>
	/// Null until Set_Appserver runs. Calls made before that throw NullReferenceException, which
	/// the general catch in each method turns into a COMException.
	/// </summary>
	private IKBiEdnfoWCF canal;
	/// <summary>
	/// Input of the latest ProgramLogin call, replayed by InicializaServer after a rebuild.
	/// </summary>
	private object g_data_in;
	/// <summary>
	/// Receive the outputs of the replayed login. Only g_Txterror is read afterwards.
	/// </summary>
	private object g_data_out;
	private string g_Txterror;
	/// <summary>
	/// Kept so InicializaServer can rebuild the channel with the same values.
	/// </summary>
	private string g_valueA;
	private string g_valueB;
	
	//Mensaje de tiempo de inactividad superado
	private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
	
	/// <summary>
	/// Creates no channel; Set_Appserver must be called before any other method.
	/// </summary>
	public KBiEdnfo() {
	}
	
	///ApplyUpdates
	public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, 
		ref object OwnerData){
		
		// FaultException derives from CommunicationException, so its catch must stay first or
		// faults would trigger a reconnect. An exception thrown by the retry inside a catch block
		// is not caught by the sibling handlers.
		try {
			object Result = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
			// A null result would reach COM as an empty variant, so it is mapped to DBNull.Value,
			// which marshals as a null variant.
			if (Result == null) {
				return DBNull.Value;
			}
			return Result;
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException) {
			InicializaServer();
			object Result = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
			if (Result == null) {
				return DBNull.Value;
			}
			return Result;
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}
	
	///GetRecords
	public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, 
		ref object Params, ref object OwnerData) {
		
		// The contract is given an empty string rather than null.
		if (CommandText == null) {
			CommandText = "";
		}
		
		// Combined with the else branch below, DBNull becomes { "" } and any non-array value v
		// becomes { v }. An object[] passes through unchanged.
		if (Params is DBNull) {
			Params = "";
		}
		
		object[] pParams;
		
		if (Params is object[] && !(Params is DBNull)) {
			pParams = (object[])Params;
		}
		else {
			pParams = new object[1];
			pParams[0] = Params;
		}
		
		try	{
			object res = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
			// The caller's Params is reset to an empty string. Any values the service wrote back
			// into pParams are not returned.
			Params = "";
			return res;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException){
			InicializaServer();
			object res = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
			Params = "";
			return res;
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}
	
	///DataRequest
	public object AS_DataRequest (String ProviderName, object Data) {
		object[] pParams;
		// This cast runs outside the try, so a non-array, non-DBNull Data escapes as an
		// InvalidCastException instead of a COMException.
		if (!(Data is DBNull)) {
			pParams = (object[])Data;
		}
		else {
			pParams = new object[1];
			pParams[0] = "";
		}
		
		try {
			return	canal.AS_DataRequest(ProviderName, pParams);
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException) {
			InicializaServer();
			return canal.AS_DataRequest(ProviderName, pParams);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
		
	}
	
	///GetProviderNames
	public object AS_GetProviderNames (){
		try {
			// Takes no arguments, so a retry needs only the rebuilt channel.
			return canal.AS_GetProviderNames();
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException) {
			InicializaServer();
			return canal.AS_GetProviderNames();
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}
	
	//GetParams
	public object AS_GetParams (String ProviderName, ref object OwnerData) {
		try {
			return canal.AS_GetParams(ProviderName, ref OwnerData);
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException) {
			InicializaServer();
			return canal.AS_GetParams(ProviderName, ref OwnerData);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}
	
	//RowRequest
	public object AS_RowRequest (String ProviderName, object Row, int RequestType, ref object OwnerData) {
		try {
			return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException) {
			InicializaServer();
			return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}
	
	//Execute
	public void AS_Execute (String ProviderName, String CommandText, ref object Params, ref object OwnerData) {
		// Unlike the other AS_ methods, a communication failure here is not retried and becomes a
		// COMException.
		try {
			canal.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
		}
		catch (FaultException e) {
			throw new COMException(e.Message);
		}
		catch (CommunicationException e) {
			throw new COMException(e.Message);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e) {
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}

	///ProgramLogin
	public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
	{
		try{
			// Saved before the call, so even a failed login's input is what a later reconnect
			// replays.
			g_data_in = p_data_in;
			object[] pDataOUT;
			// A non-array p_data_in fails the cast inside the try and ends as a COMException
			// carrying only the message.
			int resultado = canal.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
			p_data_out = pDataOUT;
			return resultado;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			if (((IClientChannel)canal).State != CommunicationState.Opened){
				throw new COMException(e.Message);
			}
			else{
				throw new COMException(e.Message);	
			}
		}
		catch (TimeoutException e){
			// A timeout does not throw. The out parameters must still be assigned, so the output
			// becomes 0 and the error text carries the timeout message.
			p_data_out = 0;
			p_txtError = e.Message;
			return -1;
		}
		catch (Exception e){
			throw new COMException(e.Message);
		}
	}
	
	///Generico
	public Int32 Generic(object pDataIN, out object pDataOUT) {
		object[] pParams;
		// DBNull becomes { "" }. The cast in the else branch runs outside the try.
		if (pDataIN is DBNull) {
			pParams = new object[1];
			pParams[0] = "";
		}
		else {
			pParams = (object[])pDataIN;
		}

		try{
			object[] temp;
			int resultado = canal.Generic(pParams, out temp);
			pDataOUT = temp;
			return resultado;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			// Unlike the AS_ methods, Generic does not reconnect. A lost channel is reported with
			// the inactivity text.
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + e.Message);
		}
	}

	///BuscarFechaServidor
	public DateTime BuscarFechaServidor() {
		// No reconnect here either. The type name and text are joined with two spaces.
		try {
			return canal.BuscarFechaServidor();
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}

	///ActualizarSalidas
	public void ActualizarSalidas(string pStCodProg) {
		// Sends the code unchanged; null is passed on as is.
		try {
			canal.ActualizarSalidas(pStCodProg);
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}

	///BuscarPathProgramaArreglo
	public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
		// A non-array pArrPrograma fails the cast inside the try and becomes a COMException
		// through the general catch.
		try {
			object[] resultado;
			canal.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out resultado);
			pDataOUT = resultado;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}

	///GenerarRMT
	public Int32 GenerarRMT(object pDataIN) {
		try {
			// The cast of pDataIN happens inside the try, so bad input becomes a COMException.
			return canal.GenerarRMT((object[])pDataIN);
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}

	///AsignaEmpresa
	public void AsignaEmpresa(object pDataIN) {
		try	{
			// The cast of pDataIN happens inside the try, so bad input becomes a COMException.
			canal.AsignaEmpresa((object[])pDataIN);
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}

	///EjecutarSQL
	public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
		try	{
			object[] varTemporal;
			// The server's object[] reaches the caller as an object, and the error text is passed
			// through.
			int resultado = canal.EjecutarSQL((object[])pDataIN, out varTemporal, out pStError);
			pDataOUT = varTemporal;
			return resultado;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}
	
	// Inicializar el server
	private void InicializaServer()
	{
		// Rebuilds the channel from the values kept by the last Set_Appserver call. The old
		// channel is aborted there.
		Set_Appserver(g_valueA,g_valueB);
		// Replays the last login input, because the service contract is session-required and a new
		// channel starts a new session. A nonzero result becomes a COM error carrying the server
		// text. A timeout inside ProgramLogin returns -1, so it fails here too.
		if(ProgramLogin(g_data_in,out g_data_out,out g_Txterror) != 0)
		{
			// The server's login error text becomes the COM error message, and the call that
			// triggered the reconnect is not retried.
			throw new COMException(g_Txterror);
		}
	}
	
	///Se asignan los valores de inicio
	public void Set_Appserver(string valueA, string valueB)
	{
		// Stored before the channel is built so that a later InicializaServer call can reuse them.
		g_valueA = valueA;
		g_valueB = valueB;
		// Each call creates a new wrapper and channel. The previous channel is aborted, as it may
		// be faulted.
		if (canal != null) {
			((IClientChannel)canal).Abort();
		}
		// Exposes the channel of a new ServiceWrapper built from the two values. The wrapper
		// itself is not kept.
		canal = new ServiceWrapper<IKBiEdnfoWCF>(valueA, valueB).Channel;
	}

	private void OnChannelFaulted(object sender, EventArgs e){
	}

	/// <summary>
	/// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. canal is not
	/// set to null afterwards.
	/// </summary>
	public void Dispose(){
		if (canal != null) {
			if (((IClientChannel)canal).State == CommunicationState.Faulted) {
				((IClientChannel)canal).Abort();
			}
			else
			{
				((IClientChannel)canal).Close();
			}
		}
	}
	
	///Divipol
	public Int32 Divipol(object pDataIn, out object pDataOut, out string pStError) {
		// Same pattern as EjecutarSQL: the input is cast to object[] and the output is returned as
		// an object.
		try	{
			object[] varTemporal;
			int resultado = canal.Divipol((object[])pDataIn, out varTemporal, out pStError);
			pDataOut = varTemporal;
			return resultado;
		}
		catch (FaultException e){
			throw new COMException(e.Message);
		}
		catch (CommunicationException e){
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (TimeoutException e) {
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}
		catch (Exception e){
			throw new COMException(e.GetType().FullName + "  " + e.Message);
		}
	}
}
}
