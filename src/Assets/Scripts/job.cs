using System.Collections.Generic;
using UnityEngine;

// A work order on a cell, held in meeple.jobs[role][pos]. progress counts down from
// startingProgress to 0 as meeples work on it.
public class job {
    public cord pos;
    public int role;
    public int progress;
    public int startingProgress;
    public int newCell;
    public int newCellType;
    public int rotation;
    public int assigned;
    public bool suspended;
    public List<int> noPathID = new List<int>(); //meeples that found no path to it
    public meeple patient;
    public int modID = -1; //index in playerBuilder.modJob of a job defined by a mod
    public List<cord> adjacents = new List<cord>(); //other cells the work covers
    public string text;
    public Color col1, col2;
    //a mod job's own metrics
    public int channel;
    public bool indoors;
    public int credits;
    public int[] resources;

    public job(cord pos, int role) {
        this.pos = pos;
        this.role = role;
    }

    public job(cord pos, int role, int progress, int newCell, int newCellType, int rotation = 0) {
        this.pos = pos;
        this.role = role;
        this.progress = progress;
        this.startingProgress = progress;
        this.newCell = newCell;
        this.newCellType = newCellType;
        this.rotation = rotation;
    }

    public job(cord pos, int role, int progress, int newCell, int newCellType, int channel, int modID, bool indoors, int credits, int[] resources)
        : this(pos, role, progress, newCell, newCellType) {
        this.channel = channel;
        this.modID = modID;
        this.indoors = indoors;
        this.credits = credits;
        this.resources = resources;
    }

    public job(job j) {
        pos = j.pos;
        role = j.role;
        progress = j.progress;
        startingProgress = j.startingProgress;
        newCell = j.newCell;
        newCellType = j.newCellType;
        rotation = j.rotation;
        assigned = j.assigned;
        suspended = j.suspended;
        noPathID = new List<int>(j.noPathID);
        patient = j.patient;
        modID = j.modID;
        adjacents = new List<cord>(j.adjacents);
        text = j.text;
        col1 = j.col1;
        col2 = j.col2;
        channel = j.channel;
        indoors = j.indoors;
        credits = j.credits;
        resources = j.resources;
    }
}
