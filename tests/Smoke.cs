using Xunit;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Tests {
public class Smoke {
  [Fact] public void StartsTutorial() {
    Play.Fresh(); Play.Start();
    Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
    Play.Scene("UIScene", 2);
    Assert.Equal("UIScene", SceneManager.GetActiveScene().name);
    System.Console.WriteLine(Play.Log.ToString());
    Assert.True(Play.NoExceptions(), Play.Log.ToString());
  }
}}
