/*
 * Holds serializable level progress. Finishing a level raises the highest finished index and
 * resets the checkpoint. The unlocked index is the smaller of "next after finished" and a limit
 * derived from the local clock within a fixed date window.
 */
using System;
using UnityEngine;

[Serializable]
public class GameState {
    public GameState() {
        // first level is index 0
        this.currentLevelIndex = 0;
        this.currentCheckpointIndex = 0;

        // no levels finished => index -1
        this.highestFinishedLevelIndex = -1;
    }

    public int currentLevelIndex { get; set; }
    public int currentCheckpointIndex { get; private set; }

    public int highestFinishedLevelIndex { get; private set; }
    public int highestAvailableLevelIndex {
        get {
            // Before the window this gives 0, after it the end date's day, and inside it the
            // current day of the month.
            if (this._currentDate < this._minDate) {
                return 0;
            } else if (this._currentDate > this._maxDate) {
                return this._maxDate.Day;
            } else {
                return this._currentDate.Day;
            }
        }
    }
    public int highestUnlockedLevelIndex { 
        get {
            // For example, 3 levels finished to index 3 with an available limit of 10 gives 4,
            // while an available limit of 2 gives 2.
            return Mathf.Min(highestFinishedLevelIndex + 1, highestAvailableLevelIndex);
        }
    }

    private DateTime _currentDate {
        get {
            return DateTime.Now;
        }
    }

    private DateTime _minDate {
        get {
            return new DateTime(2016, 12, 1);
        }
    }
    private DateTime _maxDate {
        get {
            return new DateTime(2016, 12, 24);
        }
    }

    public void FinishLevelIndex(int index) {
        // Max keeps the highest index, so replaying an earlier level never lowers it.
        this.highestFinishedLevelIndex = Mathf.Max(this.highestFinishedLevelIndex, index);
        this.currentLevelIndex = index;
        this.currentCheckpointIndex = 0;
    }

    public void FinishCheckpoint(int index) {
        this.currentCheckpointIndex = index;
    }

}
