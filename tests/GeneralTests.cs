/*
 * Tests that play scripts from the demo through Host frames of a chosen length and then check the
 * resulting poses, text, UI size or quit state against values worked out by hand. Each script is
 * made with Host.Create from pairs of field names and values, and Host.Frame advances every live
 * script by the given time. Host.Frame returning false marks a frame after which the application
 * has quit. Near compares vectors with a tolerance.
 */
using System;
using Assets.TheDemo.Scripts.General;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GeneralTests : PlayTest
    {
        [Fact]
        public void ConstantMoverMovesAtItsSpeed()
        {
            var mover = Host.Create<ConstantMover>("Mover", ("_speed", new Vector3(1f, 2f, 3f)));
            // Two half-second frames make one second in all, so the expected position equals the
            // speed vector.
            Host.Frame(0.5f);
            Host.Frame(0.5f);
            Near(new Vector3(1f, 2f, 3f), mover.transform.position);
        }

        [Fact]
        public void LerpStartsAtTheSourceAndEasesBackToItsOwnPose()
        {
            var source = new GameObject("Source").transform;
            source.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            var lerper = Host.Create<LerpFromPreviousObjectPosition>("Lerper", ("_sourceObject", source));
            lerper.transform.position = new Vector3(10f, 0f, 0f);

            // Position eases (smooth step of 0.25 is 0.15625); rotation goes at the raw phase.
            Host.Frame(0.25f);
            // The lerper sits 10 units from a source at the origin, so 10 × 0.15625 gives 1.5625
            // along X.
            Near(new Vector3(1.5625f, 0f, 0f), lerper.transform.position);
            Near(Quaternion.Lerp(source.rotation, Quaternion.identity, 0.25f) * Vector3.forward, lerper.transform.forward);

            for (int i = 0; i < 3; i++)
                Host.Frame(0.25f);
            // Four frames of 0.25 s have used up the phase, so moving the source now must leave
            // the lerper at its own pose of (10, 0, 0) facing forward.
            source.position = new Vector3(0f, 9f, 0f);
            Host.Frame(0.25f);
            Near(new Vector3(10f, 0f, 0f), lerper.transform.position);
            Near(Vector3.forward, lerper.transform.forward);
        }

        [Fact]
        public void OrbitMoverFollowsOneWavePerAxis()
        {
            var orbiter = Host.Create<OrbitMover>("Orbiter", ("_range", new Vector3(2f, 3f, 4f)), ("_speed", new Vector3(1f, 2f, 3f)), ("_orbitOrigin", Vector3.one));
            Host.Frame(0.5f);
            // At 0.5 s the speeds give phases 0.5, 1 and 1.5: X follows a sine and Y a negated
            // cosine, Z follows a cosine, each scaled by its range and offset from the origin (1,
            // 1, 1).
            Near(new Vector3(1f + 2f * MathF.Sin(0.5f), 1f - 3f * MathF.Cos(1f), 1f + 4f * MathF.Cos(1.5f)), orbiter.transform.position);
        }

        [Fact]
        public void RotateConstantlyTurnsAroundItsOwnAxes()
        {
            // The object first faces +X; a 90° turn about its own X axis tips its forward down to
            // (0, −1, 0), whereas a turn about the world X axis would leave it facing +X.
            var spinner = Host.Create<RotateConstantly>("Spinner", ("_x", 90f), ("_y", 0f), ("_z", 0f));
            spinner.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            Host.Frame(1f);
            Near(new Vector3(0f, -1f, 0f), spinner.transform.forward);
        }

        [Fact]
        public void RotateConstantlyAroundAxisTurnsAroundTheWorldAxis()
        {
            var turner = Host.Create<RotateConstantlyAroundAxis>("Turner", ("_axis", Vector3.forward), ("_speed", 90f));
            // Forward starts at +X; 90° about the world Z axis swings it to up, while a turn about
            // the local Z axis, which now points along +X, would leave it unchanged.
            turner.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
            Host.Frame(1f);
            Near(Vector3.up, turner.transform.forward);
        }

        [Fact]
        public void TextMeshProWriterAddsOneCharacterPerIntervalKeepingLeftoverTime()
        {
            var text = Host.Create<TextMeshProUGUI>("Text");
            Host.Create<TextMeshProWriter>("Writer", ("_textMesh", text), ("_addInterval", 0.5f), ("_fullString", "abcd"));
            var empty = Host.Create<TextMeshProUGUI>("Empty");
            Host.Create<TextMeshProWriter>("Empty writer", ("_textMesh", empty), ("_fullString", ""));

            // 0.3 s is under the 0.5 s interval; the next 0.3 s reaches 0.6, adds "a" and leaves
            // 0.1, which with 0.4 more makes 0.5 and adds "b".
            Host.Frame(0.3f);
            Assert.Equal("", text.text);
            Host.Frame(0.3f);
            Assert.Equal("a", text.text);
            Host.Frame(0.4f);
            Assert.Equal("ab", text.text);
            // A 2 s frame still adds only one character, so one long frame does not catch up
            // several intervals.
            Host.Frame(2f);
            Assert.Equal("abc", text.text);
            Host.Frame(0f);
            // Once all four characters are shown, more time adds nothing, and the writer with an
            // empty string leaves its text empty.
            Host.Frame(5f);
            Assert.Equal("abcd", text.text);
            Assert.Equal("", empty.text);
        }

        [Fact]
        public void WorldSpaceUIIsSizedToTheCameraAspect()
        {
            Host.Create<Camera>("Camera").aspect = 2f;
            var canvas = new GameObject("Canvas");
            var rect = canvas.AddComponent<RectTransform>();
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 10f);
            canvas.AddComponent<WorldSpaceUIToFullscreen>();
            Host.Frame(0.1f);
            // The canvas keeps its height of 10 and takes the camera's aspect of 2, giving a width
            // of 20.
            Assert.Equal(20f, rect.rect.width, 4);
        }

        [Fact]
        public void OnStartKillApplicationQuitsOnTheFirstFrame()
        {
            Host.Create<OnStartKillApplication>("Demo quit");
            Assert.False(Host.Frame(0.1f));
            // Both quit scripts share a name in different namespaces, so the host is reset between
            // them to test each alone.
            Host.Reset();
            Host.Create<Velocity.Code.Util.OnStartKillApplication>("Velocity quit");
            Assert.False(Host.Frame(0.1f));
        }

        [Fact]
        public void OnEscKillApplicationHidesTheCursorAndQuitsOnEscape()
        {
            Host.Create<OnEscKillApplication>("Quit");
            Assert.True(Host.Frame(0.1f));
            Assert.False(Cursor.visible);
            Host.PressKey(KeyCode.Escape);
            Assert.False(Host.Frame(0.1f));
        }

        [Fact]
        public void RotationDistortionBlendsTheRotationsByDistanceUpToTheRadius()
        {
            var origin = new Vector3(1f, 0f, 0f);
            var turn = Quaternion.AngleAxis(90f, Vector3.up);
            // The point (2, 0, 0) lies 1 from the origin, half of the radius 2, so it turns by
            // half of the 90° turn: its offset (1, 0, 0) rotated 45° about up gives (√0.5, 0,
            // −√0.5).
            Near(new Vector3(1f + MathF.Sqrt(0.5f), 0f, -MathF.Sqrt(0.5f)), PointDistorterUtil.RotationDistortion(new Vector3(2f, 0f, 0f), Quaternion.identity, turn, 2f, origin));
            // At distance 4, beyond the radius, the full 90° turn applies, taking the offset (4,
            // 0, 0) to (0, 0, −4).
            Near(new Vector3(1f, 0f, -4f), PointDistorterUtil.RotationDistortion(new Vector3(5f, 0f, 0f), Quaternion.identity, turn, 2f, origin));
        }
    }
}
