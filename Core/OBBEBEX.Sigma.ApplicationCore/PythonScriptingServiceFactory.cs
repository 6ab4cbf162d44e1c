/*
 * Builds PythonScriptingService instances from the three dependencies injected into the factory
 * once. Each Create makes a new service and star-imports System.Collections.Generic into its scope
 * before returning it. When Python could not be initialized, that Execute call throws, so Create
 * fails instead of returning a service that cannot run code.
 */
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ApplicationCore
{
    public class PythonScriptingServiceFactory : IScriptingServiceFactory
    {
        private readonly IScriptableQuantityProvider quantityProvider;
        private readonly IPreferencesService preferencesService;
        private readonly ISessionInfo sessionInfo;

        public PythonScriptingServiceFactory(IScriptableQuantityProvider quantityProvider, IPreferencesService preferencesService, ISessionInfo sessionInfo)
        {
            this.quantityProvider = quantityProvider;
            this.preferencesService = preferencesService;
            this.sessionInfo = sessionInfo;
        }

        public GALDALOR.Commons.ModelCore.IScriptingService Create()
        {
            var service = new PythonScriptingService(quantityProvider, preferencesService, sessionInfo);
            service.Execute("from System.Collections.Generic import *");
            return service;
        }
    }
}
