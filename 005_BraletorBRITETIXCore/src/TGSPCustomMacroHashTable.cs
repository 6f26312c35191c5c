/*
 * Maps any object key to its TGSPMacros collection. Find returns null for an absent key instead of
 * throwing as the indexer would.
 */
namespace Braletor.BRITETIX.Core {
    
    using System.Collections.Generic;
    
    
    /// <summary>
    ///实现hash表的基类，<see cref="TGSPCustomMacroHashTable" /> is the TGSPCustomMacroHashTable.<br/>
    ///</summary>
    public class TGSPCustomMacroHashTable : Dictionary<object, TGSPMacros> {
        
        internal TGSPMacros Find(object obj) {
            if(ContainsKey(obj)){
                return this[obj];
            }
            return null;
        }
    }
}
