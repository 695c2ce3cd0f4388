// Wizard ranks from the highest to the lowest; Main.Matching takes rank-1 as the next higher rank.
public enum WizardRank { SSS, SS, S, AAA, AA, A, BBB, BB, B, C, D, E, F }
