using Braletor.BRITETIX.WinForm.Actions;

// The action adapters ActionAdapterProvider finds by scanning the loaded assemblies.
[assembly: AdapterRegister(typeof(SystemControlAdapter))]
[assembly: AdapterRegister(typeof(C1Adapter))]
