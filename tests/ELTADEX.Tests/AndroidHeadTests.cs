/*
 * Checks that the Events() extensions turn callbacks on Android objects into subscribable streams.
 * A CancellationSignal's cancel reaches its subscriber once, and a BassBoost's parameter and
 * enable-status changes reach theirs in the order they were raised.
 */
using System;
using System.Collections.Generic;
using Android.Media.Audiofx;
using Android.OS;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>The generated Events() mixins of 004 turn an Android object's events into streams.</summary>
    public class AndroidHeadTests
    {
        [Fact]
        public void EventsStreamsEmitWhenTheirObjectRaisesTheEvent()
        {
            var signal = new CancellationSignal();
            var cancels = 0;
            signal.Events().CancelEvent.Subscribe(_ => cancels++);
            signal.Cancel();
            Assert.Equal(1, cancels);

            var bassBoost = new BassBoost();
            var seen = new List<string>();
            bassBoost.Events().Parameter.Subscribe(e => seen.Add($"parameter {e.Param}={e.Value}"));
            bassBoost.Events().EnableStatus.Subscribe(e => seen.Add($"enabled {e.Enabled}"));
            bassBoost.RaiseParameter(1, 500);
            bassBoost.SetEnabled(true);
            // The list order shows that the parameter handler ran before the enable handler, and
            // that both ran before the asserting line.
            Assert.Equal(new[] { "parameter 1=500", "enabled True" }, seen);
        }
    }
}
