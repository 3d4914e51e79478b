/*
 * Checks the JSON round trip of metadata through MetaDataConverter: an object serialized as usual
 * returns as its own registered type, nested items included, while a MetaDataType naming no
 * registered type makes the read throw. No database is used.
 */
using Newtonsoft.Json;
using OBVATO.Core;
using Xunit;

namespace OBVATO.Tests.Framework
{
    public class MetaDataTests
    {
        [Fact]
        public void StoredMetaDataIsReadBackAsItsRegisteredTypes()
        {
            var hooks = new HookDefs();
            hooks.Hooks.Add(new WebHookDef { Name = "matters", Url = "http://localhost/hook", IsActive = true });

            // As a setting value is read back (Setting.GetValue): as a BaseMetaData through the converter.
            BaseMetaData read = JsonConvert.DeserializeObject<BaseMetaData>(JsonConvert.SerializeObject(hooks), new MetaDataConverter());

            // The converter picks the concrete class from each object's MetaDataType value, so the
            // base-typed result is a HookDefs holding a WebHookDef.
            HookDefs readHooks = Assert.IsType<HookDefs>(read);
            WebHookDef hook = Assert.IsType<WebHookDef>(Assert.Single(readHooks.Hooks));
            Assert.Equal("matters", hook.Name);
            Assert.Equal("http://localhost/hook", hook.Url);
            Assert.True(hook.IsActive);
        }

        [Fact]
        public void AHookOfAnUnregisteredTypeIsRefused()
        {
            // The outer type is registered and the inner hook's is not, so the refusal comes from
            // the nested item.
            string json = "{\"Hooks\":[{\"Name\":\"x\",\"MetaDataType\":\"NoSuchHookDef\"}],\"MetaDataType\":\"HookDefs\"}";

            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<BaseMetaData>(json, new MetaDataConverter()));
        }
    }
}
