using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace ProtocolX14.Tests
{
    public class CombatAreaTests
    {
        private readonly ITestOutputHelper _o;
        public CombatAreaTests(ITestOutputHelper o) { _o = o; }

        [Fact]
        public void Scratch()
        {
            var g = Game.Playing().Do("press w", "press a", "wait 4.5", "release w", "release a");
            foreach (var e in UnityEngine.Object.FindObjectsByType<global::Enemy.Enemy>(FindObjectsSortMode.None))
                _o.WriteLine($"{e.name} {e.transform.position} {Camera.main.WorldToScreenPoint(e.transform.position)} {Camera.main.transform.position}");
            _o.WriteLine(g.Log.ToString());
        }
    }
}
