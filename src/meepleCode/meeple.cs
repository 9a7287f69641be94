/*
 * Runs a colonist's social life and self-directed behaviour: heal-job bookkeeping, reactions to
 * being spoken to, idle small talk, recreation choices, being flung out of the station, issuing
 * its own build orders, and walking to an airlock to jump. Several coroutines restart themselves
 * after a wait (checkForTask, idleChatter, goToRecreation, makeDemand, airlockSuicide), so each
 * acts as a loop that ends only when its guard or restart condition fails. The flags inAction,
 * performingTask, gettingNeed, recreation and conversing are shared: most routines check them
 * before starting and set or clear them around their own work, so a flag left set blocks the
 * others. A conversation pairs converse on the starter with respond on the listener, and both
 * sides record the result through amendRelationship.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
    public jobID currentJob;
    public int uniqueID;
    /// <summary>
    /// Used as a number scale: the gap between two meeples' values picks hostile or friendly
    /// reactions, and it sets conversation length (socialTrait * 3 seconds) and the idle chatter
    /// interval.
    /// </summary>
    public int socialTrait;
    /// <summary>
    /// Granted as experience to the other meeple's role after an exchange this meeple liked.
    /// </summary>
    public int workEthic;
    /// <summary>
    /// Checked for exact values: 5 enables the attack and cursing branches, below 2 takes the
    /// passive branch, and it is added into the passive mood penalty.
    /// </summary>
    public int confidenceTrait;
    /// <summary>
    /// Trait ids tested with Contains; the inline comments at each check give the meaning the code
    /// uses.
    /// </summary>
    public List<int> miscTraits;

    /// <summary>
    /// Grows by one on each indoor, unsuited recreation attempt, drops by one when responding to
    /// someone, and is reset to 0 when a conversation starts; above 12 it costs mood and falls by
    /// 6.
    /// </summary>
    int socialCount;
    public GameObject speechBubble;
    public SpriteRenderer speechIcon;
    /// <summary>
    /// Cleared at the start of converse and conversationIcons.
    /// </summary>
    List<int> moodQueue;

    /// <summary>
    /// Treats one wound per call: the first injury that is not yet healing and whose type is
    /// treatable is marked healing, loses one progress and gives +5 mood. If a second such injury
    /// turns up, the scan stops with multi_inj set and the heal job stays, so another treatment can
    /// follow. For example, with two untreated treatable injuries the first is marked and the
    /// second keeps the job; with only one, the job for this patient is cancelled.
    /// </summary>
    public void treatWound()
    {
        bool banked_med = false;
        bool multi_inj = false;

        for (int i = 0; i < injuries.Length; i++)
        {
            for (int j = 0; j < injuries[i].Count; j++)
            {
                for (int k = 0; k < injuries[i][j].Count; k++)
                {
                    // Injuries already healing are skipped, so repeated calls move on to the next
                    // untreated one instead of treating the same injury twice.
                    if (!injuries[i][j][k].healing && injuryTreatable[injuries[i][j][k].type])
                    {
                        if (!banked_med)
                        {
                            injuries[i][j][k].healing = true;
                            injuries[i][j][k].progress--;
                            banked_med = true;
                            mood(5, "Relieved by medical treatment");
                        }
                        else
                        {
                            multi_inj = true;
                            break;
                        }
                    }
                }
                // The flag is rechecked at each loop level because break only leaves the innermost
                // loop.
                if (multi_inj) { break; }
            }
            if (multi_inj) { break; }
        }

        if (!multi_inj)
        {
            // The lists under job type 10 carry a patient; the first job naming this meeple is
            // cancelled by its position, role and list index.
            foreach (List<job> healJobs in jobs[10].Values)
            {
                for (int i = 0; i < healJobs.Count; i++)
                {
                    if (healJobs[i].patient == this)
                    {
                        cancelTask(healJobs[i].pos, healJobs[i].role, i);
                        // Returning straight after cancelTask means at most one job is cancelled
                        // and the loop does not keep running over the lists after the call.
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps heal jobs in step with injuries: with no untreated treatable injury left, one heal job
    /// for this patient is cancelled; otherwise a new type 10 job is added unless getJobs(10)
    /// already holds one whose patient is this meeple, so repeated calls don't pile up duplicates.
    /// </summary>
    public void updateInjuryJobs()
    {
        bool anyWounded = false;
        for (int i = 0; i < injuries.Length; i++)
        {
            for (int j = 0; j < injuries[i].Count; j++)
            {
                for (int k = 0; k < injuries[i][j].Count; k++)
                {
                    // Same test as treatWound, so both methods agree on which injuries still need
                    // a medic.
                    if (!injuries[i][j][k].healing && injuryTreatable[injuries[i][j][k].type])
                    {
                        anyWounded = true;
                        break;
                    }
                }
                if (anyWounded) { break; }
            }
            if (anyWounded) { break; }
        }

        if (!anyWounded)
        {
            foreach (List<job> healJobs in jobs[10].Values)
            {
                for (int i = 0; i < healJobs.Count; i++)
                {
                    if (healJobs[i].patient == this)
                    {
                        cancelTask(healJobs[i].pos, healJobs[i].role, i);
                        return;
                    }
                }
            }
        }
        else
        {
            bool jobAssigned = false;
            List<job> activeHealJobs = getJobs(10);
            for (int i = 0; i < activeHealJobs.Count; i++)
            {
                if (activeHealJobs[i].patient == this)
                {
                    jobAssigned = true;
                    break;
                }
            }
            if (!jobAssigned)
            {
                // The job is placed at the meeple's current cell p and points back at this meeple
                // as its patient.
                addJob(new job(p, 10) { patient = this });
            }
        }
    }


    public bool inAction;
    /// <summary>
    /// Shortens the task polling interval in checkForTask from 5 seconds to 0.5.
    /// </summary>
    public bool inPillbox;
    public bool pathing;
    public bool indoors;
    public bool dead;
    public bool unconscious;

    /// <summary>
    /// Current cell, indexed elsewhere as [z, x, y] in the builder's grids.
    /// </summary>
    public cord p;
    /// <summary>
    /// Facing reused by idle animations; makeDemand sets it when turning toward a cell.
    /// </summary>
    int lastDirection;

    /// <summary>
    /// Parallel to relations: relations[i] is the score toward the meeple whose uniqueID is
    /// knownMeeple[i], and amendRelationship keeps the two lists aligned by appending to both
    /// together.
    /// </summary>
    public List<int> knownMeeple;
    public List<int> relations;


    /// <summary>
    /// Three levels deep; every scan in this class walks array, outer list and inner list in that
    /// order.
    /// </summary>
    public List<List<injury>>[] injuries;

    /// <summary>
    /// A positive value is treated as asleep: interruptions give "Woken up by" moods and converse
    /// will not start.
    /// </summary>
    public int sleepLength;
    public string meepName;

    /// <summary>
    /// Target cell for makeDemand; it is reset to (-1, -1, -1) after an order or when the chosen
    /// cell turns out unusable.
    /// </summary>
    public cord demandCell;

    meeple patient;
    public AudioSource voice;

    bool performingTask;
    bool gettingNeed;
    bool recreation;
    bool suiciding;

    /// <summary>
    /// Polls for work every 0.5 seconds in a pillbox and every 5 seconds otherwise, calling
    /// findSomethingToDo and then starting a fresh copy of itself, so one start keeps the loop
    /// running and a second start would double the polling rate.
    /// </summary>
    private IEnumerator checkForTask()
    {
        if (inPillbox)
        {
            yield return new WaitForSeconds(.5f);
        }
        else
        {
            yield return new WaitForSeconds(5f);
        }

        findSomethingToDo();
        StartCoroutine(checkForTask());
    }

    /// <summary>
    /// The listener's reaction when m opens a conversation. The signed gap m.socialTrait -
    /// socialTrait decides the path: above 4 leads to bother, attack or cursing; otherwise a
    /// friendly chat with a random chance of arguing. The running total is applied at the end to
    /// this meeple's relation toward m. Example: m at 5 and self at 0 gives a gap of 5 and the
    /// hostile path; self at 5 and m at 0 gives -5 and the friendly path.
    /// </summary>
    public void respond(meeple m)
    {
        if (dead)
            return;

        int total = 0;
        // Only decremented while positive, so socialCount never goes below zero here.
        if (socialCount > 0)
        {
            socialCount--;
        }
        if (m.socialTrait - socialTrait > 4)// Disparaging human, unhappy unconcerned people
        {
            total--;
            mood(-1, locHandler.getMeeptranslation("Bothered by") + " " + m.meepName);
            bool attacked = false;
            // Attacks need both low happiness (under 50) and trait 16 or confidence 5; otherwise
            // these meeples fall through to cursing below.
            if (happiness < 50)
            {
                if (miscTraits.Contains(16) || confidenceTrait == 5)//Violent
                {
                    total--;
                    mood(-1, locHandler.getMeeptranslation("Attacking") + " " + m.meepName);
                    m.amendRelationship(this, -5);
                    // Passes the fixed list of injury type ids the attack may inflict on m.
                    m.injuryRangeType(new List<int>() { 0, 1, 2, 4, 5, 6, 7, 8, 9, 13 });
                    m.mood(-1, locHandler.getMeeptranslation("Attacked by") + " " + meepName);
                    // Random.Range with ints excludes the upper bound, so values 0 to 4 give a
                    // one-in-five knockout chance.
                    if (Random.Range(0, 5) == 0)
                    {
                        m.knockUnconscious(true, 20);
                    }

                    // Picks one of five grunt clips, grunt0 to grunt4, loaded by path from
                    // Resources.
                    voice.PlayOneShot(Resources.Load("Audio/Meeple/grunts/grunt" + Random.Range(0, 5)) as AudioClip);
                    attacked = true;
                }
            }
            if (!attacked)
            {
                if (miscTraits.Contains(12) || miscTraits.Contains(16) || confidenceTrait == 5) // Cusses at unfriendly
                {
                    // Cursing lifts this meeple's own mood by 1 while still lowering its relation
                    // toward m by 2.
                    total -= 2;
                    mood(1, locHandler.getMeeptranslation("Cursed at") + " " + m.meepName);
                    m.mood(-1, locHandler.getMeeptranslation("Cursed at by") + " " + meepName);
                    newMood(16);

                    voice.PlayOneShot(Resources.Load("Audio/Meeple/grunts/grunt" + Random.Range(0, 5)) as AudioClip);
                }
                else if (sleepLength > 0)//Bothered by disruption
                {
                    total--;
                    mood(-2, locHandler.getMeeptranslation("Woken up by") + " " + m.meepName);
                }
                else if (confidenceTrait < 2)//Passive
                {
                    // The starter m gets mood equal to its own socialTrait just for opening, even
                    // when this meeple is too busy to talk back.
                    m.mood(m.socialTrait, locHandler.getMeeptranslation("Started a conversation with") + " " + meepName);
                    if (!inAction && !performingTask && !gettingNeed && !recreation)
                    {
                        // The penalty is -4 plus confidence: confidence 0 gives -4 and confidence
                        // 1 gives -3.
                        mood((-4 + confidenceTrait), locHandler.getMeeptranslation("Begrudgingly conversed with") + " " + m.meepName);
                        // Passing false runs converse as the responder, which does not call
                        // m.respond again, so the pair doesn't bounce calls back and forth.
                        StartCoroutine(converse(m, false));
                    }
                }
                else
                {
                    newMood(8);
                }
            }


            //Extra reactions (human related)
            if (miscTraits.Contains(5))//Inspires people with accomplishments (think positively)
            {
                if (total > 0)
                {
                    m.amendRelationship(this, total + (socialTrait - 1));
                    m.mood(total, "Inspired by " + meepName);
                }
                else
                {
                    m.amendRelationship(this, total);
                    m.mood(total, "Disparaged by " + meepName);
                }
            }
        }
        else
        {
            // Returns before the relationship update and experience at the end, so a sleeping
            // listener's relation toward m is left unchanged.
            if (sleepLength > 0)//Bothered by disruption
            {
                total--;
                mood(-2, locHandler.getMeeptranslation("Woken up by") + " " + m.meepName);
                return;
            }
            m.mood(m.socialTrait, locHandler.getMeeptranslation("Started a conversation with") + " " + meepName);
            
            if (!inAction && !performingTask && !gettingNeed && !recreation)
            {
                mood(socialTrait - 1, locHandler.getMeeptranslation("Conversed with") + " " + m.meepName);
                StartCoroutine(converse(m, false));
            }


            // The range narrows as traits differ, raising the chance of rolling below 2. Example:
            // a gap of 2 gives Range(0, 8), eight values, two of which argue, a one-in-four
            // chance; with trait 11 it becomes Range(0, 4), a one-in-two chance.
            int argueChance = Random.Range(0, 12 - (2 * Mathf.Abs(m.socialTrait - socialTrait)));
            bool unsociable = false;
            if (miscTraits.Contains(11))
            {
                argueChance = Random.Range(0, 8 - (2 * Mathf.Abs(m.socialTrait - socialTrait)));//Unsociable disagrees easier
                unsociable = true;
            }
            // Equal socialTrait values never argue whatever the roll.
            if (argueChance < 2 && m.socialTrait != socialTrait)//Disagree if different trait
            {
                // Level 0 to 9 splits as 8–9 dispute (20%), 6–7 bicker (20%) and 0–5 disagree
                // (60%).
                int level = Random.Range(0, 10);
                if (level > 7)
                {
                    total -= 6;
                    // Each side's penalty is softened by half its own socialTrait, truncated: a
                    // trait of 3 turns -8 into -8 + 1 = -7.
                    m.mood(-8 + (int)(m.socialTrait / 2f), locHandler.getMeeptranslation("Disputed with") + " " + meepName);
                    mood(-8 + (int)(socialTrait / 2f), locHandler.getMeeptranslation("Disputed with") + " " + m.meepName);
                }
                else if (level > 5)
                {
                    total -= 3;
                    m.mood(-5 + (int)(m.socialTrait / 2f), locHandler.getMeeptranslation("Bickered with") + " " + meepName);
                    mood(-5 + (int)(socialTrait / 2f), locHandler.getMeeptranslation("Bickered with") + " " + m.meepName);
                }
                else
                {
                    total -= 2;
                    m.mood(-3 + (int)(m.socialTrait / 2f), locHandler.getMeeptranslation("Disagreed with") + " " + meepName);
                    mood(-3 + (int)(socialTrait / 2f), locHandler.getMeeptranslation("Disagreed with") + " " + m.meepName);
                }
                //Tips
                tipHandler.addTip(7);
                if (unsociable)
                {
                    tipHandler.addTip(10);
                }
            }
            //Extra reactions (human related)
            if (miscTraits.Contains(5))//Inspires people with accomplishments (think positively)
            {
                if (total > 0)
                {
                    m.amendRelationship(this, total + (socialTrait - 1));
                    m.mood(total, "Inspired by " + meepName);
                }
                else
                {
                    m.amendRelationship(this, total);
                    m.mood(total, "Disparaged by " + meepName);
                }
            }
        }

        // Applies everything gathered in total to this meeple's own view of m; the trait 5 block
        // above separately adjusts m's view of this meeple.
        amendRelationship(m, total);

        // Role 7 members earn 2 experience in their own role for each conversation they answer.
        if (role == 7)
        {
            addExp(role, 2);
        }
    }
    /// <summary>
    /// The reply to passing small talk from idleChatter. It mirrors respond's hostile path but has
    /// no argument roll and never starts a full conversation; the friendly path gives +1 mood and
    /// +1 relation, and a positive total grants m's role experience equal to this meeple's
    /// workEthic.
    /// </summary>
    public void idleRespond(meeple m)
    {
        if (dead)
            return;

        int total = 0;

        if (m.socialTrait - socialTrait > 4)// Disparaging human, unhappy unconcerned people
        {
            mood(-1, locHandler.getMeeptranslation("Bothered by") + " " + m.meepName);
            total--;
            bool attacked = false;
            if (happiness < 50)
            {
                if (miscTraits.Contains(16) || confidenceTrait == 5)//Violent
                {
                    mood(-1, locHandler.getMeeptranslation("Attacked") + " " + m.meepName);
                    m.amendRelationship(this, -5);
                    m.injuryRangeType(new List<int>() { 0, 1, 2, 4, 5, 6, 7, 8, 9, 13 });
                    m.mood(-1, locHandler.getMeeptranslation("Attacked by") + " " + meepName);
                    if (Random.Range(0, 5) == 0)
                    {
                        m.knockUnconscious(true, 20);
                    }
                    total -= 2;

                    voice.PlayOneShot(Resources.Load("Audio/Meeple/grunts/grunt" + Random.Range(0, 5)) as AudioClip);
                    attacked = true;
                }
            }
            if (!attacked)
            {
                if (miscTraits.Contains(12) || miscTraits.Contains(16) || confidenceTrait == 5) // Cusses at unfriendly
                {
                    mood(1, locHandler.getMeeptranslation("Cursed at") + " " + m.meepName);
                    total--;
                    // Unlike respond, m's mood here scales with this meeple's socialTrait: a trait
                    // of 3 gives m +2.
                    m.mood(-1 + socialTrait, locHandler.getMeeptranslation("Cursed at by") + " " + meepName);
                    newMood(16);
                    voice.PlayOneShot(Resources.Load("Audio/Meeple/grunts/grunt" + Random.Range(0, 5)) as AudioClip);
                }
                else if (sleepLength > 0)//Bothered by disruption
                {
                    // The penalty is -1 - (5 - socialTrait): trait 2 gives -4 and trait 5 gives
                    // -1, so more social meeples mind less.
                    mood(-1 - (5 - socialTrait), locHandler.getMeeptranslation("Woken up by") + " " + m.meepName);
                    total--;
                }
                else if (confidenceTrait < 2)//Passive
                {
                    if (!inAction && !performingTask && !gettingNeed && !recreation)
                    {
                        mood((-4 + confidenceTrait), locHandler.getMeeptranslation("Obliged small talk with") + " " + m.meepName);
                        // Passive meeples only show speech icons here; no converse is started.
                        StartCoroutine(conversationIcons(3));
                    }
                }
                else
                {
                    newMood(8);
                }
            }
        }
        else {
            if (sleepLength > 0)//Bothered by disruption
            {
                mood(-1 - (5 - socialTrait), locHandler.getMeeptranslation("Woken up by") + " " + m.meepName);
                total--;
                // Returning early skips amendRelationship, so the -1 in total is never recorded.
                return;
            }

            mood(1, locHandler.getMeeptranslation("Brief chat with") + " " + m.meepName);
            total++;
            // Skips the reply bubble while a conversingBreak window is still open, so icons don't
            // stack.
            if (!conversing)
            {
                StartCoroutine(respondConversationIcons(3));
            }
        }

        amendRelationship(m, total);
        if (total > 0)
        {
            addExp(m.role, workEthic);
        }
    }
    /// <summary>
    /// Adds liked to the stored score for m, or on first contact appends m's id and uses liked as
    /// the starting score; both lists grow together so indexes stay paired.
    /// </summary>
    void amendRelationship(meeple m, int liked)
    {
        if (knownMeeple.Contains(m.uniqueID))
        {
            relations[knownMeeple.IndexOf(m.uniqueID)] += liked;
        }
        else
        {
            knownMeeple.Add(m.uniqueID);
            relations.Add(liked);
        }
    }
    /// <summary>
    /// Waits half a second so the reply comes after the initiator's bubble, then plays one of 13
    /// mumble clips and opens a 3-second conversing window.
    /// </summary>
    private IEnumerator respondConversationIcons(int num)
    {
        if (dead) { yield break; }
        yield return new WaitForSeconds(.5f);
        voice.PlayOneShot(Resources.Load("Audio/Meeple/mumbles/mumble" + Random.Range(0, 13)) as AudioClip);
        StartCoroutine(conversationIcons(3));
        StartCoroutine(conversingBreak());
    }
    /// <summary>
    /// Holds conversing true for three seconds; with overlapping calls the first to finish clears
    /// the flag for all of them.
    /// </summary>
    private IEnumerator conversingBreak()
    {
        conversing = true;
        yield return new WaitForSeconds(3f);
        conversing = false;
    }
    /// <summary>
    /// Every 45 - 3 * socialTrait seconds (30 at trait 5, 45 at trait 0), an awake, unsuited,
    /// living, conscious meeple speaks to the first other meeple closer than 3 cells in the same
    /// area, then restarts unless dead.
    /// </summary>
    private IEnumerator idleChatter()
    {
        yield return new WaitForSeconds(45f - (3 * socialTrait));
        if (sleepLength == 0 && !suited && !dead && !unconscious)
        {
            for (int i = 0; i < meeps.Count; i++)
            {
                // Same area means equal areaID values at both cells, so a nearby meeple behind a
                // wall in another area is not picked.
                if (meeps[i] != this &&
                    cord.distance(p, meeps[i].p) < 3 &&
                    playerBuilder.areaID[p.z,p.x,p.y] == playerBuilder.areaID[meeps[i].p.z, meeps[i].p.x, meeps[i].p.y])
                {
                    if (miscTraits.Contains(9))//Silly
                    {
                        amendRelationship(meeps[i], 1);
                        mood(1, locHandler.getMeeptranslation("Small talked with") + " " + meeps[i].meepName);
                    }
                    meeps[i].idleRespond(this);

                    if (!conversing)
                    {
                        voice.PlayOneShot(Resources.Load("Audio/Meeple/mumbles/mumble" + Random.Range(0, 13)) as AudioClip);

                        StartCoroutine(conversationIcons(3));
                        StartCoroutine(conversingBreak());
                    }
                    // Only one partner per cycle; the first match in meeps wins.
                    break;
                }
            }
        }

        if (!dead)
            StartCoroutine(idleChatter());
    }

    /// <summary>
    /// Plays the idle animation only when no other activity flag is set, choosing the flying
    /// variant while suited.
    /// </summary>
    public void idle()
    {
        Track("IDLE");
        if (!pathing && !inAction &&
            !performingTask && !recreation &&
            !gettingNeed)
        {
            if (suited)
            {
                PlayAnim("flyidle", lastDirection, false, true, 10);
            }
            else
            {
                PlayAnim("idle", lastDirection, false, true, 10);
            }
        }
    }
    /// <summary>
    /// Runs one side of a conversation. It refuses to start while busy or asleep, then holds
    /// recreation, inAction and conversing until the talk ends. Both sides wait by the starter's
    /// socialTrait: with a starter trait of 3 the starter waits 9 seconds and the responder 0.5 + 9
    /// = 9.5, since for the responder m is the starter.
    /// </summary>
    private IEnumerator converse(meeple m, bool starter = true)
    {
        if (inAction ||
            performingTask || gettingNeed ||
            recreation || sleepLength > 0)
        {
            yield break;
        }
        int liked = 0;
        // Talking resets the loneliness counter that goToRecreation builds up.
        socialCount = 0;
        recreation = true;
        inAction = true;
        conversing = true;
        int d = getDirectionOfNextCell(p, m.p);
        PlayAnim("idle", d, false, false, 10);

        voice.PlayOneShot(Resources.Load("Audio/Meeple/mumbles/mumble" + Random.Range(0, 13)) as AudioClip);

        moodQueue.Clear();
        if (starter)
        {
            if (miscTraits.Contains(9))//Silly
            {
                liked++;
                mood(1, locHandler.getMeeptranslation("Talked at") + " " + m.meepName);
            }
            // The listener reacts right away and may start its own converse(this, false) if it is
            // free.
            m.respond(this);

            // Each icon coroutine starts at once, so these socialTrait + 1 coroutines run side by
            // side on the same bubble rather than one after another.
            for (int i = 0; i < socialTrait + 1; i++)
            {
                if (cord.distance(p, m.p) < 3)
                {
                    StartCoroutine(conversationIcons(3));
                }
            }
            yield return new WaitForSeconds(socialTrait * 3f);
        }
        else
        {
            // The responder always counts the talk as liked, while the starter only does with
            // trait 9.
            liked++;
            yield return new WaitForSeconds(.5f);
            for (int i = 0; i < m.socialTrait + 1; i++)
            {
                if (cord.distance(p, m.p) < 3)
                {
                    StartCoroutine(conversationIcons(3));
                }
            }
            yield return new WaitForSeconds(m.socialTrait * 3f);
        }

        recreation = false;
        inAction = false;
        conversing = false;
        // Flags are cleared before findSomethingToDo so the next activity is not blocked by this
        // conversation.
        findSomethingToDo();

        if (miscTraits.Contains(5) && liked > 0)//Inspires people with accomplishments (think positively)
        {
            m.amendRelationship(this, liked + (socialTrait - 1));
            m.mood(liked, "Inspired by " + meepName);
        }
        amendRelationship(m, liked);
        // Role 7 earns 5 experience per conversation it takes part in, against 2 for answering in
        // respond.
        if (role == 7)
        {
            addExp(role, 5);
        }
        if (liked > 0)
        {
            addExp(m.role, workEthic);
        }
    }

    /// <summary>
    /// Shows num random speech sprites one second apart; trait 9 shows four times as many at a
    /// quarter second each, so the bubble lasts as long either way. Afterwards there is a
    /// one-in-three chance of a mood icon picked by happiness band, e.g. happiness 75 falls under
    /// "&gt; 70" and shows newMood(5).
    /// </summary>
    private IEnumerator conversationIcons(int num)
    {
        moodQueue.Clear();
        speechBubble.SetActive(true);
        float talkingSpeed = 1f;
        if (miscTraits.Contains(9))//Silly
        {
            talkingSpeed = .25f;
            num = num * 4;
        }
        for (int i = 0; i < num; i++)
        {
            speechIcon.sprite = sprites.speechMoodlet[Random.Range(0, sprites.speechMoodlet.Length)];
            yield return new WaitForSeconds(talkingSpeed);
        }
        speechBubble.SetActive(false);
        if (Random.Range(0, 3) == 0)
        {
            if (happiness > 80)
            {
                newMood(2);
            }
            else if (happiness > 70)
            {
                newMood(5);
            }
            else if (happiness > 50)
            {
                newMood(0);
            }
            else if (happiness > 40)
            {
                newMood(10);
            }
            else if (happiness > 30)
            {
                newMood(1);
            }
            else if (happiness > 10)
            {
                newMood(3);
            }
            else if (happiness > 10)
            {
                newMood(16);
                newMood(9);
            }
        }
    }
    /// <summary>
    /// Picks a free-time activity. The recreation flag guards against re-entry. Indoors, a suited
    /// meeple deals with its suit first; an unsuited one may socialize, sit on quarters furniture,
    /// or wander to a random free tile. Outdoors it heads for an airlock. When nothing took it
    /// elsewhere, it waits half a second and tries again while it has no job and no needs.
    /// </summary>
    private IEnumerator goToRecreation()
    {
        Track("IDLE");
        if (!recreation)
        {
            recreation = true;
            if (!inAction && !performingTask && !gettingNeed)
            {
                if (indoors)
                {
                    if (suited)
                    {
                        //Check if current cell is suitable
                        bool notSuitable = checkCellSuitable(p);
                        if (notSuitable)
                        {
                            StartCoroutine(getUnsuited());
                        }
                        else
                        {
                            findSuit(false);
                        }
                    }
                    else
                    {
                        socialCount++;
                        // Loneliness check: past 12 the meeple loses 2 - socialTrait mood when its
                        // trait is above 2 (trait 4 gives -2), and the counter drops by 6 so the
                        // penalty repeats only after six more attempts.
                        if (socialCount > 12)
                        {
                            if (socialTrait > 2)
                            {
                                mood(2 + (-1 * socialTrait), "Need someone to talk to");
                            }
                            socialCount -= 6;
                        }
                        bool socialize = false;
                        // Example: socialCount 4 with socialTrait 3 gives 7 > 6 and the meeple
                        // socializes; trait 9 always does.
                        if (socialCount + socialTrait > 6 || miscTraits.Contains(9))
                        {
                            socialize = true;
                        }
                        if (socialize && checkNeeds() == 0)
                        {
                            //Check for adjacent people
                            cord[] adjacentCells = getImmediateAdjacents(p);
                            List<cord> possibleConversationCords = new List<cord>();
                            for (int i = 0; i < adjacentCells.Length; i++)
                            {
                                if (pathfinding.checkCellWalkable(p, adjacentCells[i], role))
                                {
                                    // Adjacent entries after the first four must also pass
                                    // checkCellClimable before they count as a place to talk.
                                    if (i > 3)
                                    {
                                        if (pathfinding.checkCellClimable(p, adjacentCells[i]))
                                        {
                                            possibleConversationCords.Add(adjacentCells[i]);
                                        }
                                    }
                                    else
                                    {
                                        possibleConversationCords.Add(adjacentCells[i]);
                                    }
                                }
                            }
                            // The meeple's own cell is included so someone standing on the same
                            // cell also counts; move(1) below separates them first.
                            possibleConversationCords.Add(p);
                            meeple meepConversee = null;
                            // No break, so when several meeples qualify the last one in meeps
                            // becomes the partner.
                            for (int i = 0; i < meeps.Count; i++)
                            {
                                if (meeps[i] != this && !meeps[i].pathing)
                                {
                                    if (meeps[i].indoors && !meeps[i].suited)
                                    {
                                        if (meeps[i].currentJob == null || miscTraits.Contains(9))//Silly
                                        {
                                            if (possibleConversationCords.Contains(meeps[i].p))
                                            {
                                                meepConversee = meeps[i];
                                            }
                                        }
                                    }
                                }
                            }
                            if (meepConversee != null)
                            {
                                // Cleared before converse because converse refuses to start while
                                // recreation is set.
                                recreation = false;
                                if (cord.same(meepConversee.p, p))
                                {
                                    move(1);
                                }
                                StartCoroutine(converse(meepConversee));
                                Track("SOCIALIZING");
                                yield break;
                            }

                            //Look for socializee
                            List<cord> possibleSocialConvCords = new List<cord>();
                            for (int i = 0; i < meeps.Count; i++)
                            {
                                if (meeps[i] != this)
                                {
                                    // Trait 9 bypasses all checks on the target's state, so even
                                    // working, sleeping or suited meeples become destinations.
                                    if ((meeps[i].indoors && !meeps[i].suited && meeps[i].sleepLength == 0 && meeps[i].currentJob == null) || miscTraits.Contains(9))//if working then too bad, also silly
                                    {
                                        if (!knownMeeple.Contains(meeps[i].uniqueID))
                                        {
                                            possibleSocialConvCords.Add(meeps[i].p);
                                        }
                                        else if (relations[knownMeeple.IndexOf(meeps[i].uniqueID)] > -2)
                                        {
                                            possibleSocialConvCords.Add(meeps[i].p);
                                        }
                                    }
                                }
                            }
                            if (possibleSocialConvCords.Count > 0)
                            {
                                Track("LOOKING TO SOCIALIZE");
                                cord[] cordList = possibleSocialConvCords.ToArray();
                                // Walks toward any of the candidate cells; the conversation itself
                                // happens on a later pass once someone is adjacent.
                                goToCells(cordList, false);
                                recreation = false;
                                yield break;
                            }
                        }

                        // The roll is Random.Range(0, 2 + socialTrait) < 3: trait 0 gives 0–1 and
                        // always sits, trait 3 gives 0–4 and sits three times in five, so less
                        // social meeples prefer their quarters.
                        if (quartersID() > 0 && Random.Range(0, 2 + socialTrait) < 3)
                        {
                            //Look for furniture to sit on
                            List<cord> furnCords = new List<cord>();
                            for (int i = 0; i < playerBuilder.areas[quartersID()].Count; i++)
                            {
                                if (builderUI.walkableFurniture.Contains(playerBuilder.itemID[playerBuilder.areas[quartersID()][i].z, playerBuilder.areas[quartersID()][i].x, playerBuilder.areas[quartersID()][i].y]))
                                {
                                    furnCords.Add(playerBuilder.areas[quartersID()][i]);
                                }
                            }
                            if (furnCords.Count > 0)
                            {
                                // Copies the chosen cell before passing it to goToCell.
                                cord chairC = new cord(furnCords[Random.Range(0, furnCords.Count)]);
                                goToCell(chairC, false);
                                recreation = false;
                                yield break;
                            }
                        }
                        goToCell(playerBuilder.getRandomFreeTile(), false);
                        recreation = false;
                        yield break;//Go to a free tile
                    }
                }
                else if (!indoors)
                {
                    bool goTo = checkCellAirlock(p);
                    if (goTo)
                    {
                        StartCoroutine(useAirlock());
                    }
                    else
                    {
                        findAirlock(false);
                    }
                }
            }
            // Only reached on paths that did not yield break above, such as suit handling, airlock
            // use or a meeple already busy.
            yield return new WaitForSeconds(.5f);
            recreation = false;
            if (currentJob == null && checkNeeds() == 0)
            {
                StartCoroutine(goToRecreation());
            }
        }
    }
    
    /// <summary>
    /// -1 means no direction given and picks one of 0–3 at random.
    /// </summary>
    public void flingIntoSpace(int d = -1)
    {
        if (d == -1)
        {
            d = Random.Range(0, 4);
        }
        StartCoroutine(spaceSpin(d));
    }
    /// <summary>
    /// Drifts the meeple in a straight line with shrinking jitter for as long as indoors stays
    /// true; nothing in this method changes indoors. Direction 0 moves toward -x, 1 toward +y, 2
    /// toward +x and 3 toward -y, each frame by 1 / walkSpeed.
    /// </summary>
    private IEnumerator spaceSpin(int direction)
    {
        Vector2 extra = new Vector2();
        switch (direction)
        {
            case 0:
                extra.x = -1;
                break;
            case 1:
                extra.y = 1;
                break;
            case 2:
                extra.x = 1;
                break;
            case 3:
                extra.y = -1;
                break;
        }
        float jitterDamp = 3;
        while (indoors)
        {
            transform.position += new Vector3(extra.x / pathfinding.walkSpeed, extra.y / pathfinding.walkSpeed);
            transform.position += new Vector3(Random.Range(-.004f / jitterDamp, .003f / jitterDamp), Random.Range(-.003f / jitterDamp, .003f / jitterDamp));
            // jitterDamp rises by 0.025 per frame up to 10 and by 0.1 after, so the jitter divided
            // by it fades faster once it passes 10.
            if (jitterDamp < 10)
            {
                jitterDamp += .025f;
            }
            else
            {
                jitterDamp += .1f;
            }
            switch (direction)
            {
                case 0:
                    // The last argument falls as jitterDamp grows: at 3 it is -20 - (20 - 19) =
                    // -21, at 6 it is -20 - (20 - 9) = -31.
                    PlayAnim("right", 0, false, false, -20 - (20 - (int)(20 / (jitterDamp / 3) - 1)));
                    break;
                case 1:
                    PlayAnim("up", 1, false, false, -20 - (20 - (int)(20 / (jitterDamp / 3) - 1)));
                    break;
                case 2:
                    PlayAnim("left", 2, false, false, -20 - (20 - (int)(20 / (jitterDamp / 3) - 1)));
                    break;
                case 3:
                    PlayAnim("down", 3, false, false, -20 - (20 - (int)(20 / (jitterDamp / 3) - 1)));
                    break;
            }

            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Issues one build order of the meeple's own choosing. With no usable demandCell it picks a
    /// walkable room cell; away from that cell it walks there; on it, it faces one of the first
    /// four adjacent cells and sends a single tryMouseDown chosen by what is in that cell.
    /// performingTask blocks overlapping runs, and the routine restarts every half second while
    /// demandCell is still in range, which covers the walk.
    /// </summary>
    private IEnumerator makeDemand()
    {
        if (!performingTask)
        {
            performingTask = true;
            List<cord> possibleTiles = new List<cord>();


            if (!playerBuilder.cellInRange(demandCell))
            {
                for (int i = 0; i < playerBuilder.rooms.Count; i++)
                {
                    for (int j = 0; j < playerBuilder.rooms[i].Count; j++)
                    {
                        if (pathfinding.checkCellWalkable(playerBuilder.rooms[i][j]))
                        {
                            possibleTiles.Add(playerBuilder.rooms[i][j]);
                        }
                    }
                }
                if (possibleTiles.Count > 0)
                {
                    demandCell = possibleTiles[Random.Range(0, possibleTiles.Count - 1)];
                }
                else
                {
                    performingTask = false;
                    // With no walkable room cell the demand is dropped and demandCell stays as it
                    // was.
                    yield break;
                }
            }
            if (!cord.same(p, demandCell))
            {
                if (!inAction)
                {
                    // Only starts walking when not inAction; otherwise the restart below retries
                    // after half a second.
                    goToCell(demandCell, false);
                }
            }
            else
            {
                //Pick a random cell around and teach it what you can do, otherwise just tell it what job to do.
                cord[] adj = getImmediateAdjacents(p);
                cord there = adj[Random.Range(0, 4)];
                int d = getDirectionOfNextCell(p, there);
                lastDirection = d;
                PlayAnim("unique", d, false, true, 10);
                bool jobhere = isJobHere(p);
                int tileid = builderUI.demandableTile[Random.Range(0, builderUI.demandableTile.Count)];
                bool hasTileResources = inventory.canAfford(builderUI.tileRecipes[tileid], false);
                // The order is picked by priority: a job on the meeple's own cell, then an item in
                // the facing cell, then an empty facing cell that gets an affordable random tile,
                // then furniture on a non-empty cell.
                if (jobhere)
                {
                    playerBuilder.self.tryMouseDown(there, 3, 0);
                }
                else if (playerBuilder.itemID[there.z, there.x, there.y] != 0)
                {
                    playerBuilder.self.tryMouseDown(there, 2, 0);
                }
                else if (playerBuilder.cellID[there.z, there.x, there.y] == 0 && hasTileResources)
                {
                    playerBuilder.self.tryMouseDown(there, 0, tileid);//Tiles
                }
                else if (playerBuilder.cellID[there.z, there.x, there.y] != 0)
                {
                    List<int> demandableBuildings = new List<int>();
                    // Collects item ids 0–99 that are both demandable and affordable from the
                    // inventory.
                    for (int i = 0; i < 100; i++)
                    {
                        if (builderUI.demandableItem.Contains(i))
                        {
                            bool hasResources = inventory.canAfford(builderUI.itemRecipes[i], false);
                            if (hasResources)
                            {
                                demandableBuildings.Add(i);
                            }
                        }
                    }
                    int dir = Random.Range(0, 4);
                    int id = demandableBuildings.Count > 0 ? demandableBuildings[Random.Range(0, demandableBuildings.Count - 1)] : -1;

                    int[] cids = playerBuilder.GetAdjacentCellIDs(p.x, p.y, p.z);
                    cord[] cos = playerBuilder.self.GetAllAdjacentCords(p);
                    int[] ids = playerBuilder.GetAdjacentCellIDs(p.x, p.y, p.z);

                    // When the chosen item cannot be built at rotation dir, the others are tried
                    // at the same rotation, and -1 is used if none fits.
                    if (id != -1 && !furniture.canBuild(cos, cids, ids, id, dir))
                    {
                        List<int> possibleBuiltAlternatives = new List<int>();
                        demandableBuildings.Remove(id);
                        for (int l = 0; l < demandableBuildings.Count; l++)//scan for any that can be built if the preferred can't
                        {
                            if(furniture.canBuild(cos, cids, ids, demandableBuildings[l], dir))
                            {
                                possibleBuiltAlternatives.Add(demandableBuildings[l]);
                            }
                        }
                        if (possibleBuiltAlternatives.Count > 0)
                        {
                            id = possibleBuiltAlternatives[Random.Range(0, possibleBuiltAlternatives.Count - 1)];
                        }
                        else
                        {
                            id = -1;//give up, build was denied
                        }
                    }
                    if(id == -1) {
                        playerBuilder.self.tryMouseDown(there, 2, 0);
                    }
                    else if (furniture.canBuild(cos, cids, ids, id, dir))
                    {
                        playerBuilder.self.tryMouseDown(there, 1, id, dir);
                    }
                }
                else
                {
                    // Reached when the facing cell is empty but the tile can't be afforded:
                    // demandCell is cleared and the routine restarts to pick a new target cell.
                    performingTask = false;
                    demandCell = new cord(-1, -1, -1);
                    StartCoroutine(makeDemand());
                    yield break;
                }

                mood(5, "Gave an order");

                
                // The achievement flag is set when any other meeple with role 7 exists at the
                // moment an order is given.
                for(int i = 0; i < meeps.Count; i++)
                {
                    if(meeps[i].role == 7 && meeps[i] != this)//committee members
                    {
                        achievements.stats.unique[0] = true;
                    }
                }
                tipHandler.addWarning("Officer Demands", "One of your officers have become so displeased with the station they've begun issueing orders of their own. That's usually not a good thing.");
                runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("gave an order"), p);
                yield return new WaitForSeconds(.6f);
                PlayAnim("idle", d, false, true, 10);
                // Clearing the target here means the restart check below depends on cellInRange's
                // answer for (-1, -1, -1).
                demandCell = new cord(-1, -1, -1);
            }

            yield return new WaitForSeconds(.5f);
            performingTask = false;
            if (playerBuilder.cellInRange(demandCell))
            {
                StartCoroutine(makeDemand());
            }
        }
    }

    /// <summary>
    /// Drops the current task and heads out through an airlock, with suiciding as the re-entry
    /// guard. Suited meeples sort out their suit first; unsuited ones either jump from the airlock
    /// cell they stand on or walk to one, and outdoors they use or look for an airlock. It repeats
    /// every half second while currentJob is null.
    /// </summary>
    private IEnumerator airlockSuicide()
    {
        Track("SUICIDAL");
        dropTask("depressed");
        if (!suiciding && !dead)
        {
            suiciding = true;
            if (!inAction)
            {
                if (indoors)
                {
                    if (suited)
                    {
                        //Check if current cell is suitable
                        bool notSuitable = checkCellSuitable(p);
                        if (notSuitable)
                        {
                            StartCoroutine(getUnsuited());
                        }
                        else
                        {
                            findSuit(false);
                        }
                    }
                    else
                    {
                        bool goTo = checkCellAirlock(p);
                        if (goTo)
                        {
                            // Trait 18 meeples have an even chance of backing off with move(4)
                            // instead of jumping.
                            if (miscTraits.Contains(18))//indecisive
                            {
                                if (Random.Range(0, 2) == 0)
                                {
                                    inAction = false;
                                    move(4);
                                    mood(0, "Panicked at airlock");
                                    yield break;
                                }
                                else
                                {
                                    // Role 5 sets achievement flag 1 and any other role sets flag
                                    // 2; only this trait 18 path sets flag 2.
                                    if(role == 5)
                                    {
                                        achievements.stats.unique[1] = true;
                                    }
                                    else
                                    {
                                        achievements.stats.unique[2] = true;
                                    }
                                }
                                
                                tipHandler.addAlert("Suicide", meepName + " jumped out of an airlock. Oh well... I hope they weren't important.");
                                runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("jumped out of an airlock"), p);
                                // The airlock item's rotation becomes the fling direction, so the
                                // meeple drifts the way the airlock faces, using spaceSpin's 0–3
                                // mapping.
                                int dir = playerBuilder.itemRotation[p.z, p.x, p.y];
                                StartCoroutine(spaceSpin(dir));
                            }
                            else
                            {
                                if (role == 5)
                                {
                                    achievements.stats.unique[1] = true;
                                }

                                tipHandler.addAlert("Suicide", meepName + " jumped out of an airlock. Oh well... I hope they weren't important.");
                                runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("jumped out of an airlock"), p);
                                int dir = playerBuilder.itemRotation[p.z, p.x, p.y];
                                StartCoroutine(spaceSpin(dir));
                            }
                        }
                        else
                        {
                            findAirlock(false);
                        }
                    }
                }
                else if (!indoors)
                {
                    bool goTo = checkCellAirlock(p);
                    if (goTo)
                    {
                        StartCoroutine(useAirlock());
                    }
                    else
                    {
                        findAirlock(false);
                    }

                }
            }
            yield return new WaitForSeconds(.5f);
            suiciding = false;
            if (currentJob == null)
            {
                StartCoroutine(airlockSuicide());
            }
        }
    }
}
