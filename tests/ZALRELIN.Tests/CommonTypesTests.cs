/*
 * Tests three shared types. Loger's level filter is checked through a Trace listener. The
 * read-only observable collection is checked for forwarding its inner collection's change events.
 * The device-info dictionary is checked as a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Tests
{
    public class CommonTypesTests
    {
        [Fact]
        public void LogerWritesOnlyEnabledLevels()
        {
            var written = new StringWriter();
            var listener = new TextWriterTraceListener(written);
            // Loger output reaches Trace, so a listener on a StringWriter captures it. The
            // listener is removed in finally because Trace.Listeners is process-wide.
            Trace.Listeners.Add(listener);
            try
            {
                Loger.WriteLine("shown-error", LogLevel.Error);
                Loger.WriteFormat(LogLevel.Info, "shown-{0}", "info");
                Loger.WriteLine("hidden-debug", LogLevel.Debug);
                Loger.Write("hidden-trace", LogLevel.Trace);
                Loger.Write("shown-ex", new InvalidOperationException("boom"));
                // Flushed before reading, since the writer may still hold buffered text.
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            string log = written.ToString();
            Assert.Contains("shown-error", log);
            Assert.Contains("shown-info", log);
            Assert.Contains("shown-ex : System.InvalidOperationException: boom", log);
            Assert.DoesNotContain("hidden", log);
            // Debug writes were dropped and Info writes kept, yet Contain(Debug | Info) is true,
            // so one enabled level in the set is enough.
            Assert.True(Loger.Contain(LogLevel.Debug | LogLevel.Info));
        }

        [Fact]
        public void ReadOnlyObservableCollectionPassesChangesOn()
        {
            var items = new ObservableCollection<string>();
            var view = new ZALRELIN.Common.ReadOnlyObservableCollection<string>(items);
            var seen = new List<object>();
            ((INotifyCollectionChanged)view).CollectionChanged += (sender, e) => seen.Add(sender);
            ((System.ComponentModel.INotifyPropertyChanged)view).PropertyChanged += (sender, e) => seen.Add(e.PropertyName);
            items.Add("a");
            Assert.Equal("a", view[0]);
            // The collection event is expected with the view as sender, not the inner collection,
            // and the property event names Count.
            Assert.Contains(view, seen);
            Assert.Contains("Count", seen);
        }

        [Fact]
        public void DeviceInfoDictionaryReadOnlyView()
        {
            var dict = new DeviceInfoDictionary(new Dictionary<string, object> { { "Model", "X1" } });
            IDeviceInfoDictionary view = dict;
            Assert.Equal("X1", view["Model"]);
            Assert.True(view.ContainsKey("Model"));
            Assert.True(view.ContainsValue("X1"));
            object value;
            Assert.False(view.TryGetValue("Serial", out value));
            Assert.Equal(new[] { "Model" }, view.Keys);
            Assert.Equal(new object[] { "X1" }, view.Values);
            // A missing key throws KeyNotFoundException, while TryGetValue returns false.
            Assert.Throws<KeyNotFoundException>(() => view["Serial"]);
            // Enumerating the dictionary itself yields DictionaryEntry items.
            foreach (System.Collections.DictionaryEntry entry in dict)
                Assert.Equal("Model", entry.Key);
        }
    }
}
