using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KBiEdnfoBD {///nombre del servidor
[ComVisible(true), Guid("525EA776-B6CF-4804-B598-A976BE32FAD8")]
	public interface IKBiEdnfo{
		void Set_Appserver(string valueA, string valueB);
		//DataSetProvider
		Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		//DataSetProvider Dinámicos
		Int32 Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		Int32 GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
		Int32 Divipol(object pDataIn, out object pDataOut, out string pStError);
	}
}

/// He aqui las firmas de los metodos del servidor
namespace KBiEdnfoBD.ServiceReference {///parte final del nombre del servidor, en este caso todo 
using System.CodeDom.Compiler;


[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBiEdnfoWCF", SessionMode=SessionMode.Required)]///nombre del servidor
public interface IKBiEdnfoWCF {
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_ApplyUpdatesResponse")]
	[ServiceKnownType(typeof(object[]))]
	object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_GetRecords", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_GetRecordsResponse")]
	[ServiceKnownType(typeof(object[]))]
	object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_DataRequest", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_DataRequestResponse")]
	[ServiceKnownType(typeof(object[]))]
	object AS_DataRequest(string ProviderName, object[] Data);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_GetProviderNamesResponse")]
	object AS_GetProviderNames();
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_GetParams", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_GetParamsResponse")]
	[ServiceKnownType(typeof(object[]))]
	object AS_GetParams(string ProviderName, ref object OwnerData);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_RowRequest", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_RowRequestResponse")]
	[ServiceKnownType(typeof(object[]))]
	object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AS_Execute", ReplyAction="http://kactus/IKBiEdnfoWCF/AS_ExecuteResponse")]
	[ServiceKnownType(typeof(object[]))]
	void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/ProgramLogin", ReplyAction="http://kactus/IKBiEdnfoWCF/ProgramLoginResponse")]
	[ServiceKnownType(typeof(object[]))]
	int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/Generic", ReplyAction="http://kactus/IKBiEdnfoWCF/GenericResponse")]
	[ServiceKnownType(typeof(object[]))]
	int Generic(object[] pDataIN, out object[] pDataOUT);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBiEdnfoWCF/BuscarFechaServidorResponse")]
	DateTime BuscarFechaServidor();
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBiEdnfoWCF/ActualizarSalidasResponse")]
	void ActualizarSalidas(string pStCodProg);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBiEdnfoWCF/BuscarPathProgramaArregloResponse")]
	[ServiceKnownType(typeof(object[]))]
	void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/GenerarRMT", ReplyAction="http://kactus/IKBiEdnfoWCF/GenerarRMTResponse")]
	[ServiceKnownType(typeof(object[]))]
	int GenerarRMT(object[] pDataIN);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBiEdnfoWCF/AsignaEmpresaResponse")]
	[ServiceKnownType(typeof(object[]))]
	void AsignaEmpresa(object[] pDataIN);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/EjecutarSQL", ReplyAction="http://kactus/IKBiEdnfoWCF/EjecutarSQLResponse")]
	[ServiceKnownType(typeof(object[]))]
	int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
	
	[OperationContractAttribute(Action="http://kactus/IKBiEdnfoWCF/Divipol", ReplyAction="http://kactus/IKBiEdnfoWCF/DivipolResponse")]
	[ServiceKnownType(typeof(object[]))]
	int Divipol(object[] pDataIn, out object[] pDataOut, out string pStError);
}
}
