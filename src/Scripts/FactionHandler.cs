/*
 * Runs the non-player factions: it holds their dialogue and station-name tables, the live faction
 * list, and the timed growth of their credits, renown, resources, stations and meeples. Each
 * faction's list position is its faction number, used in save file names and in planet occupant
 * codes (3 + number), while its UniqueID is its index into factionNames and the parallel text and
 * name tables. LoadFactions either reads saved JSON or calls GenerateMainFactions, then two
 * coroutines started in Awake drive the simulation. GrowthClock calls FactionGrowthTick, and the
 * station helpers claim free planet bodies through planetHandler.systemLocations. Other code
 * trades with factions through GetResources, AddResources, GetFactionPrices, GetCredits and
 * AddCredits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

/// <summary>
/// Static methods reach the instance-only stationNames through self, so the component must have run
/// Awake before any station is created.
/// </summary>
public class FactionHandler : MonoBehaviour {

	/// <summary>
	/// Holds 14 entries in the same order as factionNames, so a UniqueID taken from
	/// factionNames.IndexOf lines up with an entry here.
	/// </summary>
	public static List<string> factionArtwork = new List<string>(){
		"TheDaedalusInstitute" , "ApogeeMercatileGuild" , "TheLakovInitiate" , "Pickle&PickaxeMiningCo" , "VigorouslyAppliedSciences" , "FrontierVoidworks" ,
		"HephaestusIndustrial" , "AtaxicSystems" , "TheWhitewaterGroup" , "GridlockDynamics" , "AntagonisticLogistics" , "RedTerminus" , "PirateLeader" , "Dregs"
	};
	/// <summary>
	/// Holds three greeting lines for each of the 14 factions, with rows in factionNames order; the
	/// last row repeats one transmission in all three slots.
	/// </summary>
	public static List<string[]> factionIntros = new List<string[]>(){
		new string[]{"Well if it isn’t the Commander that always makes me wish we built the comms array inside a Faraday Cage- what can we do for you today?", "Greetings, what would you like to discuss?", "Commander! It’s been light years! How’re things?"},
		new string[]{"Ah it's you. I'm sorry but we have a strict no-returns policy.", "Greetings, looking to do some commerce?", "Ah! wonderful! Let's talk!"},
		new string[]{"Hey, I’m kinda neck deep in this nap right now, dude. What’s up?", "Oh hey, like, how’s it going?", "Hey there dude, good to hear from ya! I was just catchin’ some Z’s there, but I always got time for a friend."},
		new string[]{"Every time we talk, it seems to cost us something. What do you want?", "Business is steady as usual, what would you like to discuss?", "Business is thriving thanks to you! Always a pleasure to speak with a friend."},
		new string[]{"Our relationship so far is about as stable as a pistons, rotors, and wheels setup- so make it quick will you?", "Here’s to hoping your connection to our server today no longer induces the wrath of Klang.", "Good to see you, Commander! One of these days I’m going to convince you to defect and don the blue suit over here, just you wait."},
		new string[]{"Look it’s a busy day. What’s this in regards to?", "Good day, Commander. Finally looking to upgrade to the sport model?", "Well if it isn’t my favorite client. How’re we doing today Commander?"},
		new string[]{"Again, my eyes are greeted with shame. Make it quick.", "I, the Supreme Overlord, greet thee.", "I am thrilled to speak with you again! Please, what can a humble servant do for an illustrious friend of the Meeple?"},
		new string[]{"Oh, it's you! I have so many things to tell you! Wait, I forgot I dislike you.", "Ha! I forgot we have a comms relay. Thanks for reminding me!", "Always a pleasure to see you again! Don't worry you weren’t interrupting much."},
		new string[]{"I feel like even if I told you to maintain radio silence, you’d still be calling me right now.", "Is this a secure line? Be careful what you say.", "We’re encrypted- What business can I help you with today, friend?"},
		new string[]{"State your intent.", "What business do we have today?", "To what do we owe the pleasure, Commander?"},
		new string[]{"Your face looks all wrong, you know I have something you could buy to fix that.", "Business is as good as ever, how can we be of service?", "Looking for something... exquisite? I'm sure we can meet your needs."},
		new string[]{"Time is money and money is everything. Speak!", "You've got 10 seconds... go!", "Good to hear from you, profitable business associate. What can you do for me today?"},
		new string[]{"What! Speak!", "Well, well. Look who wants to chat.", "Oi mate! What mischief you been stirring up lately?"},
		new string[]{"Ta'yoh crepi dim ahk'mnaat pentufe? Ta'yoh amnlium cre! Bai kinafti ta'yoh pabliat cre!\n[TRANSMISSION ENDS]", "Ta'yoh crepi dim ahk'mnaat pentufe? Ta'yoh amnlium cre! Bai kinafti ta'yoh pabliat cre!\n[TRANSMISSION ENDS]", "Ta'yoh crepi dim ahk'mnaat pentufe? Ta'yoh amnlium cre! Bai kinafti ta'yoh pabliat cre!\n[TRANSMISSION ENDS]"}
	};
	/// <summary>
	/// Same shape as factionIntros: 14 rows in factionNames order, three replies each, for when a
	/// faction receives a tribute.
	/// </summary>
	public static List<string[]> factionTributed = new List<string[]>(){
		new string[]{"Hmph, this wont go very far with our next experiment, but thanks, I guess.", "That’s a few more electromagnets for the particle collider construction. Thanks.", "There may be a research foundation with your name on it sometime in the future. This will go a long way."},
		new string[]{"Hmm. I don’t like you very much, but business is more important than feelings.", "Glad to see you speak our language. Thank you.", "A pleasure doing business with you as always."},
		new string[]{"Like, we’ll take it, but I still don’t appreciate your negative vibes man.", "So like, I can just have this?", "Thanks man, remind me that I owe you one. No seriously, remind me. I forget most things."},
		new string[]{"I suppose that’ll help, but we can’t run a business on your charity.", "Ah! Just what we needed, we’ll be able to get working on that new titanium asteroid we found.", "I’ll let the lads know it was from you! Cheers!"},
		new string[]{"Well, I’m not giving you faction access to the base or anything, but thanks.", "The refinery can always use upgrading. Thanks.", "Gravity generators plus warheads research is back on! You’re the best."},
		new string[]{"I suppose we can always throw this towards the R&D department.", "This will help our current work on the Prototype.", "Keep going like this and maybe one day you’ll have a model line named after you."},
		new string[]{"Though you are still not above the Party’s suspicion, your contribution moves you ever closer back to the warmth of our hearth.", "Clearly you understand our need for industrial expansion. Your loyalty has been noted.", "Wonderful! This will go a long way to helping our needs. My workers have complained about our strict grey decor. Perhaps we’ll move on to beige."},
		new string[]{"Did we have blackmail on you? I honestly can’t remember anymore.", "What a surprise! Got any more?", "We usually only accept squidcoin, but this will do for now."},
		new string[]{"This attempt to reinvigorate the relations between our two companies, though small, is noted.", "No questions asked. Here’s to the future.", "Affirmative. Accepted and appreciated."},
		new string[]{"Adequate.", "Accepted.", "Appreciated."},
		new string[]{"I think we are beginning to think alike.", "Your contributions will go a long way to securing more of our... exotic goods.", "It’s rare to find like-minded people who understand how the universe works around here."},
		new string[]{"Is that it? Do you know who I am?", "I created this empire from nothing! But...thanks.", "You’re just giving me your money on your own accord? My long term plans are starting to bear fruit. Splendid."},
		new string[]{"This is -barely- good enough. Do better next time and be thankful I felt lenient today.", "This'll do nicely. It was a pleasure exploiting you.", "Ha! Keep it coming! I don't mind if you wanna’ waste your money."},
		new string[]{"[TRANSMISSION CUT]", "[TRANSMISSION CUT]", "[TRANSMISSION CUT]"}
	};
	/// <summary>
	/// Same shape as factionIntros: three answers per faction, in factionNames order, about what
	/// the faction does.
	/// </summary>
	public static List<string[]> factionInterests = new List<string[]>(){
		new string[]{"I’m not sure you’re capable of understanding our work.", "We’re a scientific research group.", "We’re interested in unravelling the mysteries of the cosmos."},
		new string[]{"I find it hard to believe you haven’t already heard of us.", "We’re merchants. In space!", "We’ve brought one of the largest meeple trade guilds to the stars. Why fight over what’s in the dirt when near infinite resources abound out here?"},
		new string[]{"No offense, but you’re way too square to understand, man.", "Just keeping it real man. We like a stress free life.", "We already kinda’ felt at peace with the universe, so we figured, like, why not feel at peace -in- the universe, man. I feel like you get us."},
		new string[]{"We’re sure you -would- like to mine that information.", "We’re a deep space mining company.", "We’re the only family-owned space-based industry there is and resource extraction is our biz’."},
		new string[]{"Ugh, I wish I’d applied a signal jammer to this call.", "Honestly, we’re just the first group to get enough Hydrogen together to get off-planet.", "If you’re Keen to know, an aerospace engineer in the fields of applied sciences is a professional practitioner who uses scientific knowledge, mathematics, physics, astronomy, propulsion technology, materials science, structural analysis, manufacturing and ingenuity to solve practical problems in space."},
		new string[]{"Not that a brute like you would understand, but we long for adventure and exploration.", "Frontier Voidworks is the premier shipwright for all of meeple-kind.", "There are countless mysteries out in the void of space. The explorers that discover them are going to need to get there somehow. Probably in these totally sweet ships we make."},
		new string[]{"Sorry, we don’t offer information freely to operatives from other outfits.", "We’re all but a cog in the machine. I’m just the bigger cog that drives all the smaller cogs. And then those cogs grind up space rocks and make us filthy rich.", "You’ve been a friend of the Meeple. You know that we control vast resources and distribute the wealth made from these exploits in a fashion that is best for the Meeple in the bigger picture."},
		new string[]{"I’ve already answered this question, twice. Company policy dictates that absolutely nothing shall be done three times.", "I started my career as a rodeo clown, but that didn’t go so well. Funny story, I actually became the CEO by losing a bet. Wait, what was your question again?", "We’re in the fields of downed aircraft recovery and formulation of quality pet foods."},
		new string[]{"Keep pestering us and you'll find out quickly what we're good at.", "We specialize in energy-weapon-based negotiation strategies.", "War is our game, we're good at it. Stick by us and you'll be safe."},
		new string[]{"That’s for us to know and for you to find out.", "Let’s just say our talents lie somewhere within the Intelligence Community.", "We’re private defense contractors with an emphasis in...acts of subterfuge."},
		new string[]{"For the right price, I’ll tell you.", "We dabble in exotic goods. Items that you may find somewhat ‘difficult’ to find elsewhere.", "Whatever your heart desires, we sell it!"},
		new string[]{"I own everything. That'll include you soon.", "Buy everything that can be bought. If it can't be bought... buy it anyway.", "I bought the rights to the star! Ha! The other factions are now paying subscription fees to use solar panels."},
		new string[]{"You wanna’ know what we're about? Maybe, I’ll just show you.", "We're pirates, you melon! We take what we want, when we want, and try to stay alive.", "Plundering of late, yourself?"},
		new string[]{"[TRANSMISSION CUT]", "[TRANSMISSION CUT]", "[TRANSMISSION CUT]"}
	};
	/// <summary>
	/// Holds two replies per faction in factionNames order, with the refusal at index 0 and the
	/// acceptance at index 1.
	/// </summary>
	public static List<string[]> factionYesNo = new List<string[]>(){
		new string[]{"No, we must decline.", "Sure, we can agree to that."},
		new string[]{"I cannot agree to a loss like that.", "Yes, those are favorable terms."},
		new string[]{"Nah man, that’s not cool.", "The Dude abides, man."},
		new string[]{"I’m gonna’ give it to you straight.  Probably not for us.", "Well, that’s just good business."},
		new string[]{"I can’t foresee a good result, I must decline.", "Hmm, yes I believe this will pan out nicely."},
		new string[]{"Sorry, We’ve got the stock-holders to worry about.", "Sure! Nothing ventured nothing gained."},
		new string[]{"The Meeple’s Party declines.", "The Meeple’s Party accepts."},
		new string[]{"Of course! Wait, no I’ve changed my mind. No! No way ever!", "No! That will never happen! Over my dead body is the only way that would ever... actually, sure! We'd love to!"},
		new string[]{"The answer is a hard no.", "We’ve come to an arrangement"},
		new string[]{"Negatory.", "Affirmative."},
		new string[]{"This wouldn’t be in our best interests.", "The network will benefit from this arrangement. It’s a deal."},
		new string[]{"I can’t see any way I will personally profit from this offer.", "That sounds innovative! Count me in!"},
		new string[]{"Think twice before asking us dumb questions.", "I suppose."},
		new string[]{"[TRANSMISSION CUT]", "[TRANSMISSION CUT]"}
	};
	/// <summary>
	/// GenerateMainFactions splits indices 0-11 into three groups of four by personality; indices
	/// 12 and 13 match the UniqueIDs given to Pirates and Hostile Aliens.
	/// </summary>
	public static List<string> factionNames = new List<string>(){
		"The Daedalus Institute" , "Apogee Mercantile Guild" , "The Lakov Initiative" , "Pickle & Pickaxe Mining Co." , "Vigorously Applied Sciences" , "Frontier Voidworks" ,
		"Hephaestus Industrial" , "Ataxic Systems" , "The Whitewater Group" , "Gridlock Dynamics" , "Antagonistic Logistics" , "Red Terminus Aerospace" , "Pirates" , "Hostile Aliens"
	};

	/// <summary>
	/// Indexed by UniqueID (14 lists: 13 of 20 names and a final list of 18 "Unknown"). Station
	/// creation removes each drawn name, so names within this instance are not reused.
	/// </summary>
	public List<string>[] stationNames = new List<string>[] {
		//0: scientific
		new List<string>(){
			"Salk" , "Rontegen" , "Higgs" , "Einstein" , "Watson-Crick" , "Faraday" , "Newton" , "Copernicus" , "Tesla" , "Turing" , "Archimedes" , "Galileo" , "Curie" , "Bohr" , 
			"Fermi" , "Laplace" , "Heisenberg" , "Kepler" , "Schrodinger" , "Dirac"
		},
		//1: trade
		new List<string>(){
			"Silk" , "Tariff" , "Embargo" , "Acquisition" , "Commodity" , "Currency" , "Exchange" , "Market" , "Margin" , "Liquidity" , "Merger" , "Profit" , "Return" , "Shareholder" , 
			"Treasury" , "Volatility" , "High-Yield" , "Trend" , "Asset" , "Debt"
		},
		//2: slacker
		new List<string>(){
			"Procrastination" , "Sleepy" , "Loafer" , "Slacker" , "Sloth" , "Neglect" , "Apathy" , "Snoozy" , "Torpid" , "Dilly-Dally" , "Lackadaisical" , "Leisure" ,
			"Naptime" , "Dopey" , "Narcolepsy" , "Anesthetic" , "Coma" , "Lollygag" , "Ponderous" , "Dimwit"
		},
		//3: miner
		new List<string>(){
			"Gold" , "Rhodium" , "Platinum" , "Ruthenium" , "Iridium" , "Rhenium" , "Palladium" , "Osmium" , "Silver" , "Indium" , "Scandium" ,
			"Californium" , "Copper" , "Gallium" , "Germanium" , "Beryllium" , "Tellurium" , "Bismuth" , "Mercury" , "Aluminium"
		},
		//4: industrial
		new List<string>(){
			"Kinematic" , "Materials" , "Thermo" , "Electro" , "Physics" , "Bio" , "Agri" , "Atomic" , "Nano" , "Optic" , "Pharma" , "Medicus" , "Enviro" , "Hydro" ,
			"Architect" , "Energy" , "Genome" , "Astro" , "Mathematic" , "Polymer"
		},
		//5: space
		new List<string>(){
			"Cassini" , "Apollo" , "Galileo" , "Voyager" , "New Horizons" , "Endeavour" , "Vostok" , "Hayabusa" , "Venera" , "Pioneer" , "Sputnik" , "Curiosity" , "Spitzer" ,
			"Hubble" , "Opportunity" , "Chandra" , "Viking" , "Dragon" , "Soyuz" , "Falcon"
		},
		//6: ware
		new List<string>(){
			"Hammer" , "Anvil" , "Forge" , "Tong" , "Talos" , "Lemnos" , "Aegis" , "Eros" , "Achilles" , "Hermes" , "Diomedes" , "Helios" , "Aphrodite" , "Heracles" , "Pelops" ,
			"Bellows" , "Pithos" , "Pandora" , "Cedalion" , "Cyclops"
		},
		//7: chaos
		new List<string>(){
			"Accident" , "Pandemonium" , "Higgledy Piggledy" , "Bedlam" , "Discord" , "Hullabaloo" , "Chaos" , "Surprise" , "Orange" , "Penguin" , "Chimney" , "Shambolic" ,
			"Brick" , "Chicken" , "Hotbody" , "Improv" , "Backflip" , "Scarf" , "Cheese" , "Kerfuffle"
		},
		//8: military
		new List<string>(){
			"Alpha" , "Bravo" , "Charlie" , "Delta" , "Echo" , "Foxtrot" , "Golf" , "Hotel" , "India" , "Whiskey" , "Kilo" , "Lima" , "Mike" , "November" , "Oscar" , "Uniform" , 
			"Yankee" , "Sierra" , "Tango" , "Zulu"
		},
		//9: fortress
		new List<string>(){
			"Bulwark" , "Palisade" , "Garrison" , "Fortress" , "Rampart" , "Portcullis" , "Bastion" , "Castle" , "Barbican" , "Citidel" , "Bunker" , "Alcazar" , "Solitude" ,
			"Ramshackle" , "Brawny" , "Stalwart" , "Adamantine" , "Obstinate" , "Stoic" , "Codfish"
		},
		//10:thief 
		new List<string>(){
			"Underground" , "Duplicitous" , "Swindler" , "Scoundrel" , "Skulduggery" , "Larceny" , "Pilfer" , "Plunder" , "Hoodwink" , "Booty" , "Knave" , "Chicanery" ,
			"Bamboozle" , "Hornswoggle" , "Ransom" , "Kleptomaniac" , "Footpad" , "Brigand" , "Cutpurse" , "Loot"
		},
		//11:factory
		new List<string>(){
			"Sweatshop" , "Serf" , "Route 53" , "Twinge" , "Mutable" , "Half Snacks" , "IM-DB" , "Amazonia" , "Badreads" , "Extortion" , "Monopoly" , "Avarice" , "Post" ,
			"Pleonexic" , "Fabric" , "Uhleksa" , "Ring" , "Element" , "Everything" , "Overlord"
		},
		//12:pirates
		new List<string>(){
			"Booty" , "Black" , "Cutthroat" , "Scurvy" , "Yarrr" , "Cutlass" , "Blackjack" , "Buccaneer" , "Hornswaggle" , "Freebooter" , "Jolly Roger" , "Avast" , "Bilge Rat" , 
			"Deadlight" , "Corsair" , "Scallywag" , "Mutiny" , "Squiffy" , "Nipperkin" , "Crimp"
		},
		new List<string>(){
			//unknown
			"Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown" , 
			"Unknown" , "Unknown" , "Unknown" , "Unknown" , "Unknown"
		}
	};

	/// <summary>
	/// List position is the faction number used in occupant codes and save files, so reordering or
	/// inserting entries changes which stations and planets belong to whom.
	/// </summary>
	public static List<Faction> Factions = new List<Faction>();

	/// <summary>
	/// Set in Awake; the static station methods use it to reach stationNames.
	/// </summary>
	public static FactionHandler self;

	/// <summary>
	/// Each clock restarts itself at the end of its run, so these two calls keep both loops going
	/// for the component's lifetime.
	/// </summary>
	void Awake(){
		self = this;
		StartCoroutine (GrowthClock ());
		StartCoroutine (requestClock ());
	}

	/// <summary>
	/// Scans only the given faction's stations and returns the first whose systemBody and
	/// systemLocation both match, or null when none does; the system argument is not part of the
	/// match.
	/// </summary>
	public static neighbourData GetStation(int factionID, int body, int location, int system){
		for (int i = 0; i < Factions [factionID].Stations.Count; i++) {
			if (Factions [factionID].Stations [i].systemBody == body && Factions [factionID].Stations [i].systemLocation == location) {
				return Factions [factionID].Stations [i];
			}
		}
		return null;
	}



	/// <summary>
	/// The folder Others must already exist, which LoadFactions ensures. Every file in it is
	/// deleted first, so factions removed since the last save do not come back on the next load.
	/// </summary>
	public static void SaveFactions(string dir){
		dir = Path.Combine (dir, "Others");
		string[] oldFacts = Directory.GetFiles (dir);
		for (int i = 0; i < oldFacts.Length; i++) {
			File.Delete (oldFacts [i]);
		}
		for (int i = 0; i < Factions.Count; i++) {
			// Names files by list index, e.g. "[FACTION]0.json", which ties each file to its
			// faction number.
			string path = Path.Combine(dir, "[FACTION]" + i.ToString()+ ".json");
			string data = JsonUtility.ToJson (Factions [i]);
			File.WriteAllText (path, data);
		}
	}

	/// <summary>
	/// Clears Factions before rebuilding it, so callers must not hold faction indices across a
	/// load.
	/// </summary>
	public static void LoadFactions(string dir){
		string path = Path.Combine (dir, "Others");
		if (!Directory.Exists (path)) {
			Directory.CreateDirectory (path);
		}
		Factions.Clear ();
		// The tutorial ignores saved files and always starts from newly generated factions.
		if (tutorial.doingTutorial) {
			GenerateMainFactions ();
			Debug.Log("in tutorial - generating new factions");
		} else {
			// The pattern matches only files starting with the "[FACTION]" prefix written by
			// SaveFactions.
			string[] oldFacts = Directory.GetFiles (path, "[FACTION]*");
			System.Array.Sort (oldFacts); //in index order, as Windows lists them
			// On a first run with no files, fresh factions are generated and written, and the
			// recursive call then reads them back through the normal path below, so the occupant
			// marking happens on disk-loaded data.
			if (oldFacts.Length == 0) {
				GenerateMainFactions();
				SaveFactions (dir);
				LoadFactions (dir);
				return;
			}

			for (int i = 0; i < oldFacts.Length; i++) {
				string data = File.ReadAllText (oldFacts [i]);
				Faction newFaction = JsonUtility.FromJson<Faction> (data);
				// Saves made when fewer resource types existed are widened to the current count
				// with zeros; e.g. 30 saved entries against 36 types give 36 entries, the last 6
				// being 0. Longer arrays are left as they are.
				if (newFaction.Resources.Length < inventory.inv.Length) {
					int[] newRes = new int[inventory.inv.Length];
					for (int r = 0; r < newFaction.Resources.Length; r++) {
						newRes [r] = newFaction.Resources [r];
					}
					newFaction.Resources = newRes;
				}
				Factions.Add (newFaction);
				for (int s = 0; s < newFaction.Stations.Count; s++) {
					// Marks each station's planet body with 3 + the file's position in the sorted
					// list, the same occupant code AddStationToBody uses for that faction number.
					planetHandler.systemLocations [newFaction.Stations [s].systemLocation].bodies [newFaction.Stations [s].systemBody].occupant = i + 3;
					planetHandler.systemLocations [newFaction.Stations [s].systemLocation].bodies [newFaction.Stations [s].systemBody].occupantName = newFaction.Stations [s].stationName;
				}
			}
		}
	}

	/// <summary>
	/// The inventory is initialised first so the resource array gets the current type count. The
	/// setup writes to Factions[3], so it configures the new entry only when exactly three factions
	/// existed before the call.
	/// </summary>
	public static void AddPirateFaction(){
		if (inventory.inv == null || inventory.inv.Length == 0) {
			inventory.initialiseResources ();
		}
		Factions.Add (new Faction ());
		Factions [3].Resources = new int[inventory.inv.Length];
		Factions [3].mainColor = Color.HSVToRGB (0, 0.01f, 0.18f);
		Factions [3].secondaryColor = Color.HSVToRGB (0, 0.01f, 1);
		Factions [3].FactionName = "Pirates";
		Factions [3].Personality = 2;
		Factions [3].UniqueID = 12;
	}


	/// <summary>
	/// Same as AddPirateFaction but for Hostile Aliens (UniqueID 13), which FactionGrowthTick never
	/// gives a replacement station; it also writes to index 3.
	/// </summary>
	public static void AddDregFaction(){
		if (inventory.inv == null || inventory.inv.Length == 0) {
			inventory.initialiseResources ();
		}
		Factions.Add (new Faction ());
		Factions [3].Resources = new int[inventory.inv.Length];
		Factions [3].mainColor = Color.HSVToRGB (0, 0.01f, 0.18f);
		Factions [3].secondaryColor = Color.HSVToRGB (0, 0.01f, 1);
		Factions [3].FactionName = "Hostile Aliens";
		Factions [3].Personality = 2;
		Factions [3].UniqueID = 13;
	}

	/// <summary>
	/// While playerBuilder.startingBlueprint is set, growth is postponed by re-polling once a
	/// second without ticking. Otherwise each cycle is 1 s plus 50 - 5 × difficulty seconds, e.g.
	/// difficulty 2 gives 1 + 40 = 41 s between ticks.
	/// </summary>
	IEnumerator GrowthClock(){
		yield return new WaitForSeconds (1f);
		if (!playerBuilder.startingBlueprint) {
			FactionGrowthTick ();
		} else {
			StartCoroutine (GrowthClock ());
			yield break;
		}
		// Difficulty 0 waits 50 s and difficulty 4 waits 30 s, so harder games grow factions
		// faster.
		yield return new WaitForSeconds (50f -  (dataController.maindata.difficulty * 5));
		StartCoroutine (GrowthClock ());
	}


	/// <summary>
	/// Runs the per-faction growth step amount times in a row. It matches the body of
	/// FactionGrowthTick, except that the pirate Alliance drop is random here and no clamp to zero
	/// follows, so changes to one should be mirrored in the other.
	/// </summary>
	public void FactionGrowth(int faction, int amount){
		for (int g = 0; g < amount; g++) {
			// For UniqueID 12 each iteration has a 1-in-10 chance of lowering Alliance; this
			// happens before the skip checks, so it can occur even on a skipped iteration.
			if (Factions [faction].UniqueID == 12 && Random.Range (0, 10) == 0) {
				Factions [faction].Alliance -= 1;
			}

			// UniqueID 2 skips half its iterations (draws 0-4 of 0-9); combined with the general
			// 1-in-10 skip below, only 45% of its iterations proceed.
			if (Factions [faction].UniqueID == 2) {
				if (Random.Range (0, 10) < 5) {
					continue;
				}
			}
			// A skipped iteration also skips credits, resources and meeple growth for that round.
			if (Random.Range (0, 10) == 0) {
				continue;
			}
			// Draws 4-9 of 0-9, so renown rises on 60% of the iterations that are not skipped.
			if (Random.Range (0, 10) > 3) {
				Factions [faction].Renown += 1;
			}
			Factions [faction].Credits += 100;
			if (Factions [faction].Credits > 500000) {
				Factions [faction].Credits = 500000;
			}
			// The threshold scales with station count: a faction with 1 station needs Renown above
			// 500 to add a second, then above 1000 for a third. Campaign mode never adds stations
			// this way.
			if (Factions [faction].Renown > Factions [faction].Stations.Count * 500 && !Campaign.doingCampaign) {
				AddNewStationToFaction (faction);
			}
			for (int i = 0; i < Factions [faction].Stations.Count; i++) {
				for (int j = 0; j < Factions [faction].Stations [i].resources.Count; j++) {
					int curRes = Factions [faction].Stations [i].resources [j];
					Factions [faction].Resources [curRes] += 2;
					// Each station resource gives +2 of itself plus every (x, y) pair in its
					// recipes entry, adding y to resource x; e.g. a pair (5, 3) adds 3 to
					// Resources[5].
					for (int k = 0; k < inventory.recipes [curRes].Count; k++) {
						Factions [faction].Resources [inventory.recipes [curRes] [k].x] += inventory.recipes [curRes] [k].y;
					}
				}
			}

			//core always collects lead
			Factions [faction].Resources [0] += 2;

			// Runs once per iteration after income, so conversions use the stock just produced.
			Factions [faction].Resources = NaturalGrowthTickOnResourcePool (Factions [faction].Resources);

			for (int i = 0; i < Factions [faction].Stations.Count; i++) {
				Factions [faction].Stations [i].meepleGrowth += 1;
				// The counter must pass 40, so a station gains one meeple on every 41st growth
				// step and then starts again from 0.
				if (Factions [faction].Stations [i].meepleGrowth > 40) {
					generatedStats newMeep = builderUI.generateRandomMeepleStats (5 - dataController.maindata.difficulty);
					Factions [faction].Stations [i].meepName.Add (newMeep.meepName);
					Factions [faction].Stations [i].meepStrength.Add (newMeep.attributes [0]);
					Factions [faction].Stations [i].meepConfidence.Add (newMeep.attributes [1]);
					Factions [faction].Stations [i].meepWorkEthic.Add (newMeep.attributes [2]);
					Factions [faction].Stations [i].meepSocial.Add (newMeep.attributes [3]);
					Factions [faction].Stations [i].meepTrait1.Add (newMeep.traits [0]);
					Factions [faction].Stations [i].meepTrait2.Add (newMeep.traits [1]);
					// Joins skills with commas and no trailing comma, e.g. skills {3, 1, 2} become
					// "3,1,2", one entry per meeple in meepJobLevels.
					string addJobLevel = string.Empty;
					for (int k = 0; k < newMeep.skills.Length; k++) {
						addJobLevel += newMeep.skills [k];
						if (k != newMeep.skills.Length - 1) {
							addJobLevel += ",";
						}
					}
					Factions [faction].Stations [i].meepJobLevels.Add (addJobLevel);
					Factions [faction].Stations [i].meepleGrowth = 0;
				}
			}
		}
	}

	/// <summary>
	/// Runs one growth step per faction on each GrowthClock cycle, with the same income, station
	/// and meeple rules as FactionGrowth.
	/// </summary>
	public void FactionGrowthTick(){
		for (int f = 0; f < Factions.Count; f++) {
			// UniqueID 12 and 13 lose one Alliance on every tick, unconditionally, unlike the
			// random drop in FactionGrowth; the clamp just after keeps Alliance from going below
			// zero.
			if (Factions [f].UniqueID >= 12) {//pirates
				Factions [f].Alliance -= 1;

			}

			if (Factions [f].Alliance < 0) {
				Factions [f].Alliance = 0;
			}

			// A faction with no stations, other than UniqueID 13, is given a new station and ten
			// immediate FactionGrowth iterations before its normal tick continues.
			if (Factions [f].Stations.Count == 0 || Factions[f].Stations == null) {
				if (Factions [f].UniqueID != 13) {//dregs
					if (Factions [f].Stations == null) {
						Factions [f].Stations = new List<neighbourData> ();
					}
					AddNewStationToFaction (f);
					FactionGrowth (f, 10);
				}

			}

			// From here on, the steps match one FactionGrowth iteration, so a faction rebuilt just
			// above gets eleven growth steps this tick.
			if (Factions [f].UniqueID == 2) {
				if (Random.Range (0, 10) < 5) {
					continue;
				}
			}
			if (Random.Range (0, 10) == 0) {
				continue;
			}
			if (Random.Range (0, 10) > 3) {
				Factions [f].Renown += 1;
			}
			Factions [f].Credits += 100;
			if (Factions [f].Credits > 500000) {
				Factions [f].Credits = 500000;
			}
			if (Factions [f].Renown > Factions [f].Stations.Count * 500 && !Campaign.doingCampaign) {
				AddNewStationToFaction (f);
			}
			for (int i = 0; i < Factions [f].Stations.Count; i++) {
				for (int j = 0; j < Factions [f].Stations [i].resources.Count; j++) {
					int curRes = Factions [f].Stations [i].resources [j];
					Factions [f].Resources [curRes] += 2;
					for (int k = 0; k < inventory.recipes [curRes].Count; k++) {
						Factions [f].Resources [inventory.recipes [curRes] [k].x] += inventory.recipes [curRes] [k].y;
					}
				}
			}

			//core always collects lead
			Factions [f].Resources [0] += 2;

			Factions [f].Resources = NaturalGrowthTickOnResourcePool (Factions [f].Resources);

			for (int i = 0; i < Factions [f].Stations.Count; i++) {
				Factions [f].Stations [i].meepleGrowth += 1;
				if (Factions [f].Stations [i].meepleGrowth > 40) {
					generatedStats newMeep = builderUI.generateRandomMeepleStats (5 - dataController.maindata.difficulty);
					Factions [f].Stations [i].meepName.Add (newMeep.meepName);
					Factions [f].Stations [i].meepStrength.Add (newMeep.attributes [0]);
					Factions [f].Stations [i].meepConfidence.Add (newMeep.attributes [1]);
					Factions [f].Stations [i].meepWorkEthic.Add (newMeep.attributes [2]);
					Factions [f].Stations [i].meepSocial.Add (newMeep.attributes [3]);
					Factions [f].Stations [i].meepTrait1.Add (newMeep.traits [0]);
					Factions [f].Stations [i].meepTrait2.Add (newMeep.traits [1]);
					string addJobLevel = string.Empty;
					for (int k = 0; k < newMeep.skills.Length; k++) {
						addJobLevel += newMeep.skills [k];
						if (k != newMeep.skills.Length-1) {
							addJobLevel += ",";
						}
					}
					Factions [f].Stations [i].meepJobLevels.Add (addJobLevel);
					Factions [f].Stations [i].meepleGrowth = 0;
				}
			}
		}
	}

	/// <summary>
	/// Appends amount new meeples to the station's parallel lists (name, four attributes, two
	/// traits, job levels) and returns the same object it was given. The meeple level passed in is
	/// 5 - difficulty, so difficulty 4 requests level 1.
	/// </summary>
	public static neighbourData AddNewMeepleToStation(neighbourData data, int amount = 1){
		for (int i = 0; i < amount; i++) {
			generatedStats newMeep = builderUI.generateRandomMeepleStats (5 - dataController.maindata.difficulty);
			data.meepName.Add (newMeep.meepName);
			data.meepStrength.Add (newMeep.attributes [0]);
			data.meepConfidence.Add (newMeep.attributes [1]);
			data.meepWorkEthic.Add (newMeep.attributes [2]);
			data.meepSocial.Add (newMeep.attributes [3]);
			data.meepTrait1.Add (newMeep.traits [0]);
			data.meepTrait2.Add (newMeep.traits [1]);
			string addJobLevel = string.Empty;
			for (int k = 0; k < newMeep.skills.Length; k++) {
				addJobLevel += newMeep.skills [k];
				if (k != newMeep.skills.Length-1) {
					addJobLevel += ",";
				}
			}
			data.meepJobLevels.Add (addJobLevel);
			data.meepleGrowth = 0;
		}
		return data;
	}

	/// <summary>
	/// Removes the same index from all eight parallel lists so they stay aligned; an index outside
	/// meepName's range does nothing.
	/// </summary>
	public static void RemoveMeepleFromStation(ref neighbourData data, int id){
		if (id < 0 || data.meepName.Count <= id) {
			return;
		}
		data.meepName.RemoveAt (id);
		data.meepStrength.RemoveAt (id);
		data.meepConfidence.RemoveAt (id);
		data.meepWorkEthic.RemoveAt (id);
		data.meepSocial.RemoveAt (id);
		data.meepTrait1.RemoveAt (id);
		data.meepTrait2.RemoveAt (id);
		data.meepJobLevels.RemoveAt (id);
	}

	/// <summary>
	/// Each removal draws from the current count, so indices are re-drawn after every removal; on
	/// an empty station the drawn id is 0, which fails the range check, so nothing happens.
	/// </summary>
	public static void RemoveRandomMeepleFromStation(ref neighbourData data, int amount){

		for (int i = 0; i < amount; i++) {
			int meepId = Random.Range (0, data.meepName.Count);
			RemoveMeepleFromStation (ref data, meepId);
		}
	}

	/// <summary>
	/// Modifies the array in place and returns the same array. Every rule fires at most once per
	/// call, and rules run in order, so an earlier rule's spending changes whether later ones fire.
	/// For example, with pool[1] at 160, the first rule leaves 158 and the one further down leaves
	/// 148. The highest index read is 35, so the pool needs at least 36 entries.
	/// </summary>
	public int[] NaturalGrowthTickOnResourcePool(int[] pool){
		if (pool [1] > 100) {
			pool [1] -= 2;
			pool [7] += 1;
		}
		if (pool [10] > 100) {
			pool [10] -= 2;
			pool [14] += 1;
		}
		if (pool [8] > 100) {
			pool [8] -= 2;
			pool [15] += 1;
		}
		if(pool[9] > 100 && pool[1] > 60){
			pool [9] -= 1;
			pool [1] -= 1;
			pool [16] += 1;
		}
		if (pool [11] > 50) {
			pool [11] -= 2;
			pool [17] += 1;
		}
		if (pool [12] > 50) {
			pool [12] -= 2;
			pool [18] += 1;
		}
		if (pool [1] > 150) {
			pool [1] -= 10;
			pool [21] += 1;
		}
		if (pool [10] > 90) {
			pool [10] -= 2;
			pool [22] += 1;
		}
		if (pool [22] > 50 && pool [21] > 10) {
			pool [22] -= 2;
			pool [21] -= 1;
			pool [23] += 1;
		}
		if (pool [22] > 30 && pool [7] > 30) {
			pool [22] -= 1;
			pool [7] -= 5;
			pool [24] += 1;
		}
		// These five rules add output without spending pool[0]; e.g. pool[0] = 250 adds 2 to
		// pool[29] and 1 each to pool[32] and pool[30].
		if (pool [0] > 50) {
			pool [29] += 2;
		}
		if (pool [0] > 100) {
			pool [32] += 1;
		}
		if (pool [0] > 200) {
			pool [30] += 1;
		}
		if (pool [0] > 300) {
			pool [31] += 1;
		}
		if (pool [0] > 400) {
			pool [34] += 1;
		}
		if (pool [34] > 20) {
			pool [34] -= 5;
			pool [35] += 1;
		}
		if (pool [29] > 50) {
			pool [29] -= 2;
			pool [26] += 1;
		}
		if (pool [29] > 50 && pool [30] > 30 && pool [26] > 50) {
			pool [29] -= 2;
			pool [30] -= 1;
			pool [27] += 1;
		}
		if (pool [29] > 50 && pool [30] > 30 && pool [31] > 20 && pool [27] > 50) {
			pool [29] -= 2;
			pool [30] -= 1;
			pool [31] -= 1;
			pool [28] += 1;
		}
		return pool;
	}

	/// <summary>
	/// Puts a new station for faction num on a chosen body without searching, then adds 5 +
	/// growthBoost meeples. It needs a name left in that faction's stationNames list and an
	/// existing body at location and body.
	/// </summary>
	public static void AddStationToBody(int body, int location, int num, int growthBoost = 0){
		Factions [num].Stations.Add (new neighbourData ());
		neighbourData newData = Factions [num].Stations [Factions [num].Stations.Count - 1];
		int newID = Factions [num].Stations.Count - 1;
		newData.factionNumber = num;
		// Draws the station name without replacement from the list picked by UniqueID, not by
		// faction number.
		int r = Random.Range (0, self.stationNames[Factions[num].UniqueID].Count);
		string newName = self.stationNames [Factions [num].UniqueID] [r];
		self.stationNames [Factions [num].UniqueID].RemoveAt (r);
		newData.stationName = newName;

		planetHandler.systemLocations [location].bodies [body].occupant = 3 + num;
		planetHandler.systemLocations [location].bodies [body].occupantName = newName;
		newData.systemBody = body;
		newData.systemLocation = location;
		newData.systemName = "Vacarro";
		// newData and Stations[newID] refer to the same object, so the meeples added through the
		// index land on the station being built.
		for (int i = 0; i < growthBoost + 5; i++) {
			generatedStats newMeep = builderUI.generateRandomMeepleStats (5 - dataController.maindata.difficulty);
			Factions [num].Stations [newID].meepName.Add (newMeep.meepName);
			Factions [num].Stations [newID].meepStrength.Add (newMeep.attributes [0]);
			Factions [num].Stations [newID].meepConfidence.Add (newMeep.attributes [1]);
			Factions [num].Stations [newID].meepWorkEthic.Add (newMeep.attributes [2]);
			Factions [num].Stations [newID].meepSocial.Add (newMeep.attributes [3]);
			Factions [num].Stations [newID].meepTrait1.Add (newMeep.traits [0]);
			Factions [num].Stations [newID].meepTrait2.Add (newMeep.traits [1]);
			string addJobLevel = string.Empty;
			for (int k = 0; k < newMeep.skills.Length; k++) {
				addJobLevel += newMeep.skills [k];
				if (k != newMeep.skills.Length-1) {
					addJobLevel += ",";
				}
			}
			Factions [num].Stations [newID].meepJobLevels.Add (addJobLevel);
			Factions [num].Stations [newID].meepleGrowth = 0;
		}
		//adding faction resources based on location
		List<int> minerals = new List<int> ();
		for (int i = 0; i < planetHandler.systemLocations [location].bodies [body].minerals.Count; i++) {
			minerals.Add (planetHandler.systemLocations [location].bodies [body].minerals [i].x);
		}
		// A body with no minerals still gives the station two income resources, indices 2 and 4.
		if (minerals.Count == 0) {
			minerals.Add (2);
			minerals.Add (4);
		}
		newData.resources = minerals;
	}

	/// <summary>
	/// Keeps only the first station of each faction and moves it to a free body; factions with no
	/// stations are skipped.
	/// </summary>
	public static void RelocatesStations(){
		for (int i = 0; i < Factions.Count; i++) {
			if (Factions [i].Stations.Count < 1) {
				continue;
			}
			Factions [i].Stations.RemoveRange (1, Factions [i].Stations.Count - 1);
			RelocateStation (Factions [i].Stations [0]);
		}
	}

	/// <summary>
	/// Searches the systems in the fixed order below and takes the first body that has minerals and
	/// occupant 0. If none is found, it logs an error and the station's coordinates are left
	/// unchanged.
	/// </summary>
	public static void RelocateStation(neighbourData station){
		// Search order for placement; earlier systems in this list fill first.
		List<int> systemList = new List<int> () {3,4,2,5,6,7,1};

		int sys = 0;
		int body = 0;
		bool findBody = false;

		// At campaign flag 115, system 4 is left out of the search.
		if (Campaign.doingCampaign && Campaign.Flag == 115) {
			systemList.Remove (4);
		}

		for (int sysLoc = 0; sysLoc < systemList.Count; sysLoc ++) {
			for (int b = 0; b < planetHandler.systemLocations [systemList [sysLoc]].bodies.Count; b++) {//Systems contain Bodies
				systemBody body2 = planetHandler.systemLocations [systemList [sysLoc]].bodies [b];

					//Do resources exist in the planetbody? should skip station spawn if not ie. gas giant, space station
					if (body2.minerals.Count == 0) {
						continue; // world or station doesn't generally have any minerals being generated
					}
					//Is the Planets body occupant at 0 (None) ? prevent body spawning if there are any other occupants
					if (body2.occupant == 0) {
						body = b;//set body object to the first body available for spawning
						sys = systemList [sysLoc];
						findBody = true;
						planetHandler.systemLocations [sys].bodies [body].occupant = 3 + station.factionNumber;
						planetHandler.systemLocations [sys].bodies [body].occupantName = station.stationName;
						break; //break from body
					}
			}
			if (findBody) {
				break; //break from checking systems
			}
		}

		// Only coordinates change here; the station's resource list still reflects its previous
		// body.
		if (findBody) {
			station.systemBody = body;
			station.systemLocation = sys;
			station.systemName = "Vacarro";
			Debug.Log ("relocated station " + station.systemLocation + "," + station.systemBody);
		} else {
			Debug.LogError ("Could not find free planet body for faction station, that blows, bugginess will now ensue");
		}
	}

	/// <summary>
	/// Creates a station for faction num with 5 + growthBoost meeples and a drawn name. It claims
	/// the first free body with minerals, searched in the same order as RelocateStation, and takes
	/// its income resources from that body.
	/// </summary>
	public static void AddNewStationToFaction(int num, int growthBoost = 0){
		Factions [num].Stations.Add (new neighbourData ());
		neighbourData newData = Factions [num].Stations [Factions [num].Stations.Count - 1];
		newData.factionNumber = num;
		newData = AddNewMeepleToStation (newData, 5 + growthBoost);

		int r = Random.Range (0, self.stationNames[Factions[num].UniqueID].Count);
		string newName = self.stationNames [Factions [num].UniqueID] [r];
		self.stationNames [Factions [num].UniqueID].RemoveAt (r);
		newData.stationName = newName;

		// Same search order and campaign exclusion as RelocateStation.
		List<int> systemList = new List<int> () {3,4,2,5,6,7,1};

		int sys = 0;
		int body = 0;
		bool findBody = false;

		if (Campaign.doingCampaign && Campaign.Flag == 115) {
			systemList.Remove (4);
		}

		for (int sysLoc = 0; sysLoc < systemList.Count; sysLoc ++) {
			for (int b = 0; b < planetHandler.systemLocations [systemList [sysLoc]].bodies.Count; b++) {//Systems contain Bodies
				systemBody body2 = planetHandler.systemLocations [systemList [sysLoc]].bodies [b];

				//Do resources exist in the planetbody? should skip station spawn if not ie. gas giant, space station
				if (body2.minerals.Count == 0) {
					continue; // world or station doesn't generally have any minerals being generated
				}
				//Is the Planets body occupant at 0 (None) ? prevent body spawning if there are any other occupants
				if (body2.occupant == 0) {
					body = b;//set body object to the first body available for spawning
					sys = systemList [sysLoc];
					findBody = true;
					planetHandler.systemLocations [sys].bodies [body].occupant = 3 + num;
					planetHandler.systemLocations [sys].bodies [body].occupantName = newName;
					break; //break from body
				}
			}
			if (findBody) {
				break; //break from checking systems
			}
		}

		if (findBody) {
			newData.systemBody = body;
			newData.systemLocation = sys;
			newData.systemName = "Vacarro";
			Debug.Log ("new station " + newData.systemLocation + "," + newData.systemBody);
		} else {
			Debug.LogError ("Could not find free planet body for faction station");
		}

		// If no body was found, sys and body are still 0, so the minerals are read from body 0 of
		// location 0.
		List<int> minerals = new List<int> ();
		for (int i = 0; i < planetHandler.systemLocations [sys].bodies [body].minerals.Count; i++) {
			minerals.Add (planetHandler.systemLocations [sys].bodies [body].minerals [i].x);
		}
		if (minerals.Count == 0) {
			minerals.Add (2);
			minerals.Add (4);
		}
		newData.resources = minerals;
	}

	/// <summary>
	/// Puts a station on a caller-chosen body with exactly five meeples. It marks the body's
	/// occupant and name and copies its minerals, falling back to resources 2 and 4 when there are
	/// none.
	/// </summary>
	public static void AddNewStationToFaction(int num, int body, int location){
		Factions [num].Stations.Add (new neighbourData ());
		neighbourData newData = Factions [num].Stations [Factions [num].Stations.Count - 1];
		newData.factionNumber = num;
		newData = AddNewMeepleToStation (newData, 5);

		int r = Random.Range (0, self.stationNames[Factions[num].UniqueID].Count);
		string newName = self.stationNames [Factions [num].UniqueID] [r];
		self.stationNames [Factions [num].UniqueID].RemoveAt (r);
		newData.stationName = newName;
		planetHandler.systemLocations [location].bodies [body].occupant = 3 + num;
		planetHandler.systemLocations [location].bodies [body].occupantName = newName;
		List<int> minerals = new List<int> ();
		for (int i = 0; i < planetHandler.systemLocations [location].bodies [body].minerals.Count; i++) {
			minerals.Add (planetHandler.systemLocations [location].bodies [body].minerals [i].x);
		}
		if (minerals.Count == 0) {
			minerals.Add (2);
			minerals.Add (4);
		}
		newData.resources = minerals;
	}

	/// <summary>
	/// Only works with playerBuilder.devTools on: pressing 0 rerolls the three main factions'
	/// colours.
	/// </summary>
	void Update(){
		if (Input.GetKeyDown (KeyCode.Alpha0) && playerBuilder.devTools) {
			RerollFactionColors ();
		}
	}

	/// <summary>
	/// Builds a seven-colour palette: three triadic hues, each passed through ChangeSaturation with
	/// -60, their three complements, and a near-white. The first three factions then draw main and
	/// secondary colours without replacement, so six of the seven are used and none repeats. At
	/// least three factions must exist.
	/// </summary>
	public static void RerollFactionColors(){
		List<Color> colors = new List<Color> ();
		Color[] tria = ColorStandards.Colors.GetRandomColorTriadics ();
		Color[] comp = new Color[3];
		tria [0] = ColorStandards.Colors.ChangeSaturation (tria [0], -60);
		tria [1] = ColorStandards.Colors.ChangeSaturation (tria [1], -60);
		tria [2] = ColorStandards.Colors.ChangeSaturation (tria [2], -60);
		comp [0] = ColorStandards.Colors.GetComplementaryColor (tria [0]);
		comp [1] = ColorStandards.Colors.GetComplementaryColor (tria [1]);
		comp [2] = ColorStandards.Colors.GetComplementaryColor (tria [2]);
		colors.AddRange (tria);
		colors.AddRange (comp);
		colors.Add (Color.HSVToRGB (0, 0.01f, 1));
		for (int i = 0; i < 3; i++) {
			int random = Random.Range (0, colors.Count);
			Factions [i].mainColor = colors [random];
			colors.RemoveAt (random);
			random = Random.Range (0, colors.Count);
			Factions [i].secondaryColor = colors [random];
			colors.RemoveAt (random);
		}
		// Ships are told to refresh their colours, since changing the faction colours alone does
		// not update them.
		for (int i = 0; i < trader.ships.Count; i++) {
			trader.ships [i].SetShipColors ();
		}
	}

	/// <summary>
	/// Replaces all factions with three main factions, plus Pirates at index 3 outside campaign
	/// mode. Each gets a resource array sized to the current inventory. It assigns colours,
	/// personalities by difficulty, and names with UniqueIDs; stations are not placed here.
	/// </summary>
	public static void GenerateMainFactions(){
		Factions.Clear ();
		Debug.Log ("generating factions");
		if (inventory.inv == null || inventory.inv.Length == 0) {
			inventory.initialiseResources ();
			Debug.Log ("pre-initialising vanilla resources");
		}
		// Campaign games get only the three main factions, with no Pirates entry.
		int amt = 4;
		if (Campaign.doingCampaign) {
			amt = 3;
		}
		for (int i = 0; i < amt; i++) {
			Factions.Add(new Faction());
			Factions [i].Resources = new int[inventory.inv.Length];
		}

		//generate colors:
		List<Color> colors = new List<Color> ();
		Color[] tria = ColorStandards.Colors.GetRandomColorTriadics ();
		Color[] comp = new Color[3];
		tria [0] = ColorStandards.Colors.ChangeSaturation (tria [0], -60);
		tria [1] = ColorStandards.Colors.ChangeSaturation (tria [1], -60);
		tria [2] = ColorStandards.Colors.ChangeSaturation (tria [2], -60);
		comp [0] = ColorStandards.Colors.GetComplementaryColor (tria [0]);
		comp [1] = ColorStandards.Colors.GetComplementaryColor (tria [1]);
		comp [2] = ColorStandards.Colors.GetComplementaryColor (tria [2]);
		colors.AddRange (tria);
		colors.AddRange (comp);
		colors.Add (Color.HSVToRGB (0, 0.01f, 1));
		for (int i = 0; i < 3; i++) {
			int random = Random.Range (0, colors.Count);
			Factions [i].mainColor = colors [random];
			colors.RemoveAt (random);
			random = Random.Range (0, colors.Count);
			Factions [i].secondaryColor = colors [random];
			colors.RemoveAt (random);
		}
		// Pirates use a fixed dark grey and near-white instead of palette colours.
		if (Factions.Count > 3) {
			Factions [3].mainColor = Color.HSVToRGB (0, 0.01f, 0.18f);
			Factions [3].secondaryColor = Color.HSVToRGB (0, 0.01f, 1);
			Factions [3].FactionName = "Pirates";
			Factions [3].Personality = 2;
			Factions [3].UniqueID = 12;
		}
		//generate personalities
		//Personality - 0: scientific, 1:business, 2:craftsman
		switch (dataController.maindata.difficulty) {
		// Difficulty sets personality (0 scientific, 1 business, 2 craftsman). Difficulties 1 and
		// 3 randomise only the middle faction, since the upper bound of Random.Range with ints is
		// exclusive, giving 0-1 and 1-2.
		case 0://easiest
			Factions [0].Personality = 0;
			Factions [1].Personality = 0;
			Factions [2].Personality = 0;
			break;
		case 1:  //adept
			Factions [0].Personality = 0;
			Factions [1].Personality = Random.Range(0,2);
			Factions [2].Personality = 1;
			break;
		case 2:  //master
			Factions [0].Personality = 1;
			Factions [1].Personality = 1;
			Factions [2].Personality = 1;
			break;
		case 3:  //expert
			Factions [0].Personality = 1;
			Factions [1].Personality = Random.Range(1,3);
			Factions [2].Personality = 2;
			break;
		case 4: //hardest
			Factions [0].Personality = 2;
			Factions [1].Personality = 2;
			Factions [2].Personality = 2;
			break;
		}

		//generate names
		List<string>[] names = new List<string>[]{
			new List<string>(){factionNames[0], factionNames[1], factionNames[2], factionNames[3]},//scientific
			new List<string>(){factionNames[4], factionNames[5], factionNames[6], factionNames[7]},//business
			new List<string>(){factionNames[8], factionNames[9], factionNames[10], factionNames[11]}//craftsman
		};
		// decidedNames is the same array as names, and names is rebuilt on every call, so removing
		// drawn names only affects this generation.
		List<string>[] decidedNames;
		decidedNames = names;
		// Draws from the group matching the faction's personality and removes the drawn name, so
		// the three main factions never share a name. Each group has four names, enough for three
		// draws. For example, at difficulty 4 all draw from indices 8-11; "Gridlock Dynamics" gets
		// UniqueID 9, which selects station-name list 9 and the +5 in GetThreatLevel.
		for (int i = 0; i < 3; i++) {
			int random = Random.Range (0, decidedNames [Factions [i].Personality].Count);
			string name = decidedNames [Factions [i].Personality][random];
			decidedNames [Factions [i].Personality].RemoveAt(random);
			Factions [i].FactionName = name;
			Factions [i].UniqueID = factionNames.IndexOf(name);
		}
	}

	/// <summary>
	/// Removes and returns a share of a faction's stock. The result always has one slot per
	/// inventory type, so an unknown faction, or percent below 1, returns all zeros and leaves
	/// stock untouched. At 100 or more the whole stock is taken and zeroed.
	/// </summary>
	public static int[] GetResources(int factionID, int percent){

		int[] res = new int[inventory.inv.Length];
		if (factionID >= Factions.Count) {
			return res;
		}
		if (percent >= 100) {
			for (int i = 0; i < Factions [factionID].Resources.Length; i++) {
					res [i] = Factions [factionID].Resources [i];
					Factions [factionID].Resources [i] = 0;
			}

			return res;
		}
		if (percent < 1) {
			return res;
		}
		// The cast truncates, so small stocks may give nothing; e.g. 37 units at 25% gives
		// (int)9.25 = 9, leaving 28.
		float perc = (float)percent / 100;
		for (int i = 0; i < Factions [factionID].Resources.Length; i++) {
				res [i] = (int)(Factions [factionID].Resources [i] * perc);
				Factions [factionID].Resources [i] -= res [i];
		}
		return res;
	}

	/// <summary>
	/// Prices each resource from the value of the faction's stock, resValues × quantity, mapped to
	/// a demand from +3 (scarce) down to -3 (glutted). The bands are below 70, 150, 240, 330, 400
	/// and 700, then 700 or more. The demand values are also passed out for display or use by the
	/// caller.
	/// </summary>
	public static int[] GetFactionPrices(int factionID, out int[] demand){
		int[] res = new int[Factions [factionID].Resources.Length];
		demand = new int[res.Length];
		for (int i = 0; i < Factions [factionID].Resources.Length; i++) {
			int db = (inventory.resValues [i] * Factions [factionID].Resources [i]);
			if (db < 70) {
				demand [i] = 3;
			} else if (db < 150) {
				demand [i] = 2;
			} else if (db < 240) {
				demand [i] = 1;
			} else if (db < 330) {
				demand [i] = 0;
			} else if (db < 400) {
				demand [i] = -1;
			} else if (db < 700) {
				demand [i] = -2;
			} else {
				demand [i] = -3;
			}
			// E.g. resValue 10 and variance 4: a stock of 20 gives 200, demand 1, price 14; a
			// stock of 80 gives 800, demand -3, price 10 - 12 = -2, raised to the floor of 1.
			res [i] = inventory.resValues [i] + (inventory.resVariance [i] * demand [i]);
			if (res [i] < 1) {
				res [i] = 1;
			}
		}
		return res;
	}

	/// <summary>
	/// Adds element-wise into the faction's stock and ignores unknown faction numbers; res must not
	/// be longer than that faction's Resources array.
	/// </summary>
	public static void AddResources(int factionID, int[] res){
		if (factionID >= Factions.Count) {
			return;
		}
		for (int i = 0; i < res.Length; i++) {
			Factions [factionID].Resources [i] += res [i];
		}
	}

	/// <summary>
	/// The second argument is a divisor, not a percentage: with 1000 credits and percent 4, 1000 /
	/// 4 = 250 is removed and returned. Integer division rounds down, and 0 throws
	/// DivideByZeroException.
	/// </summary>
	public static int GetCredits(int num, int percent){
		int res = Factions [num].Credits / percent;
		Factions [num].Credits -= res;
		return res;
	}

	public static void AddCredits(int num, int amount){
		Factions [num].Credits += amount;
	}

	/// <summary>
	/// The score is the total meeples on this faction's stations, minus meeple.meeps.Count and
	/// minus a tenth of Factions[3]'s Alliance when that entry exists, plus 10 for UniqueID 8 or 5
	/// for UniqueID 9. E.g. 12 meeps, Alliance 45, and two stations with 7 and 9 meeples at
	/// UniqueID 9 give -12 - 4 + 16 + 5 = 5.
	/// </summary>
	public int GetThreatLevel(int id){
		int s = 0;
		s -= meeple.meeps.Count;
		if (Factions.Count > 3) {
			s -= Factions [3].Alliance / 10;
		}
		for (int i = 0; i < Factions[id].Stations.Count; i++) {
			s += Factions [id].Stations [i].meepName.Count;
		}
		if (Factions [id].UniqueID == 8) { //military bonus
			s += 10;
		}
		if (Factions [id].UniqueID == 9) { //fortress bonus
			s += 5;
		}
		return s;
	}

	/// <summary>
	/// Every 300 seconds, all requestTimer flags of every faction are reset to false, then a new
	/// run of the clock is started.
	/// </summary>
	IEnumerator requestClock(){
		yield return new WaitForSeconds (300);
		for (int i = 0; i < Factions.Count; i++) {
			for (int j = 0; j < Factions [i].requestTimer.Length; j++) {
				Factions [i].requestTimer [j] = false;
			}
		}
		StartCoroutine (requestClock ());
	}
}
