// The save-data classes (gameData, systemData, shipData, statsData, idleLogic, optionsData,
// neighbourData) import this namespace; none of them uses anything from it.
namespace UncertIN { }
