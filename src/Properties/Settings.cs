namespace CalvaRa.Properties {
    
    
    internal sealed partial class Settings {
        
        /// <summary>
        /// Mono writes every setting not read since the start as an empty value, which takes a
        /// string setting's default (the autosave patterns) away; each setting is set to its
        /// current value first, so that all are written as they are.
        /// </summary>
        public override void Save() {
            foreach (global::System.Configuration.SettingsProperty property in this.Properties) {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
