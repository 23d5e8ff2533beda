/*
 * Tests of FacebookController posting, run against the FacebookServer fake and advanced frame by
 * frame with EngineLoop. The constructor resets the loop and sets the server's defaults before
 * each test. Dispose resets the loop again afterwards. Each test starts a post, runs frames until
 * the callbacks have answered, and then checks the answers, the failure count and what the server
 * stored. Tests turn off FacebookServer.grantsPermission or FacebookServer.online to force the
 * failure path.
 */
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;
using Xunit;

namespace TordeRelTests
{
    public class FacebookTests : IDisposable
    {
        /// <summary>
        /// Holds the text argument of each success callback, in the order the callbacks arrived.
        /// xUnit builds a new instance for every test, so this list starts empty each time.
        /// </summary>
        readonly List<object> answers = new List<object>();
        /// <summary>
        /// Counts OnFail calls. The failure test expects exactly one call per failed post.
        /// </summary>
        int failures;

        public FacebookTests()
        {
            // Clears the loop's state so that nothing left by an earlier test runs during this
            // one.
            EngineLoop.Reset();
            // The server's defaults: the name it reports at login, whether it accepts the login,
            // and whether it answers at all.
            FacebookServer.firstName = "Ada";
            FacebookServer.grantsPermission = true;
            FacebookServer.online = true;
            SingletonMonoBehaviour<FacebookAuthorizerController>.Instance.applicationId = "facebook-app";
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        /// <summary>
        /// Records only the text argument; the error argument is ignored.
        /// </summary>
        void OnSuccess(string error, object text) { answers.Add(text); }
        void OnFail() { failures++; }

        [Fact]
        public void PostImageLogsInFetchesTheNameAndUploads()
        {
            byte[] image = { 1, 2, 3 };
            FacebookController.PostImage(image, "High score", OnSuccess, OnFail);
            // RunFramesUntil returns whether the condition came true within the given limit, so
            // the post must be answered within that limit.
            Assert.True(EngineLoop.RunFramesUntil(() => answers.Count == 1, 2));

            // The newest photo on the server is the one this post uploaded.
            Post photo = FacebookServer.photos[FacebookServer.photos.Count - 1];
            // The success text is a JSON object carrying the new post's id.
            Assert.Equal("{\"id\":\"" + photo.id + "\"}", answers[0]);
            Assert.Equal("High score", photo.message);
            Assert.Equal(image, photo.image);
            // Shows that logging in also fetched the user's name onto the authorizer.
            Assert.Equal("Ada", SingletonMonoBehaviour<FacebookAuthorizerController>.Instance.FacebookUser);
            Assert.Equal(0, failures);
        }

        [Fact]
        public void PostMessageWithLinkPostsTheStoryToTheFeed()
        {
            FacebookController.PostMessageWithLinkAndLinkToImage("I won", "https://example.com/game", "The game",
                "https://example.com/icon.png", "Play it", OnSuccess, OnFail);
            Assert.True(EngineLoop.RunFramesUntil(() => answers.Count == 1, 2));

            Post story = FacebookServer.feed[FacebookServer.feed.Count - 1];
            Assert.Equal("{\"id\":\"" + story.id + "\"}", answers[0]);
            Assert.Equal("I won", story.message);
            Assert.Equal("https://example.com/game", story.link);
            Assert.Equal("The game", story.linkName);
            Assert.Equal("https://example.com/icon.png", story.picture);
            Assert.Equal("Play it", story.caption);
        }

        /// <summary>
        /// Checks two cases: a post started from inside another post's success handler, and two
        /// posts started back to back before either is answered.
        /// </summary>
        [Fact]
        public void PostsStartedFromAHandlerOrInFlightTogetherAreAllAnswered()
        {
            byte[] image = { 1, 2, 3 };
            FacebookController.PostImage(image, "First", (error, text) =>
            {
                answers.Add(text);
                // This second post starts while the first post's callback is still running.
                FacebookController.PostImage(image, "Second", OnSuccess, OnFail);
            }, OnFail);
            Assert.True(EngineLoop.RunFramesUntil(() => answers.Count == 2, 2));

            FacebookController.PostMessageWithLinkAndLinkToImage("One", "link", "name", "picture", "caption", OnSuccess, OnFail);
            FacebookController.PostMessageWithLinkAndLinkToImage("Two", "link", "name", "picture", "caption", OnSuccess, OnFail);
            // The count reaches 4 only if both feed posts answer, on top of the two photo answers.
            Assert.True(EngineLoop.RunFramesUntil(() => answers.Count == 4, 2));
            Assert.Equal(0, failures);
        }

        [Fact]
        public void DeclinedLoginRefusedImageAndLostNetworkCallTheFailureOnce()
        {
            FacebookServer.grantsPermission = false;
            int photos = FacebookServer.photos.Count;
            FacebookController.PostImage(new byte[] { 1 }, "Declined", OnSuccess, OnFail);
            // The condition is never true, so the loop simply runs out its limit and the result is
            // ignored. Any callback that would fire has fired by then.
            EngineLoop.RunFramesUntil(() => false, 0.1f);
            Assert.Equal(1, failures);
            Assert.False(FB.IsLoggedIn);

            FacebookServer.grantsPermission = true;
            // The login is allowed now, but the empty image alone must still fail the post.
            FacebookController.PostImage(new byte[0], "Empty", OnSuccess, OnFail);
            EngineLoop.RunFramesUntil(() => false, 0.1f);
            Assert.Equal(2, failures);

            // Logging out makes the next post log in again, and that login then meets the offline
            // server.
            FB.Logout();
            FacebookServer.online = false;
            FacebookController.PostImage(new byte[] { 1 }, "Offline", OnSuccess, OnFail);
            EngineLoop.RunFramesUntil(() => false, 0.1f);
            Assert.Equal(3, failures);
            Assert.Empty(answers);
            // None of the three failed posts stored a photo.
            Assert.Equal(photos, FacebookServer.photos.Count);
        }
    }
}
