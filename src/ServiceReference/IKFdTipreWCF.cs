namespace KFdTipreBD.ServiceReference
{
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKFdTipreWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKFdTipreWCF
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKFdTipreWCF/AS_ApplyUpdatesResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_GetRecords", ReplyAction="http://kactus/IKFdTipreWCF/AS_GetRecordsResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_DataRequest", ReplyAction="http://kactus/IKFdTipreWCF/AS_DataRequestResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, Object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKFdTipreWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_GetParams", ReplyAction="http://kactus/IKFdTipreWCF/AS_GetParamsResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_RowRequest", ReplyAction="http://kactus/IKFdTipreWCF/AS_RowRequestResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AS_Execute", ReplyAction="http://kactus/IKFdTipreWCF/AS_ExecuteResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/ProgramLogin", ReplyAction="http://kactus/IKFdTipreWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        Int32 ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/Generic", ReplyAction="http://kactus/IKFdTipreWCF/GenericResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		Int32 Generic(Object[] pDataIN, out Object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKFdTipreWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/ActualizarSalidas", ReplyAction="http://kactus/IKFdTipreWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKFdTipreWCF/BuscarPathProgramaArregloResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		void BuscarPathProgramaArreglo(Object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/GenerarRMT", ReplyAction="http://kactus/IKFdTipreWCF/GenerarRMTResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		Int32 GenerarRMT(Object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/AsignaEmpresa", ReplyAction="http://kactus/IKFdTipreWCF/AsignaEmpresaResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(Object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKFdTipreWCF/EjecutarSQL", ReplyAction="http://kactus/IKFdTipreWCF/EjecutarSQLResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        Int32 EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out string pStError);
    }
}
