#!/bin/sh
# Stand-in for the analysis programs that the commands of 045/083 and the tasks of 013 start (wadam,
# wasim_*, wajac, framework, GeniERuntime, sre of SIMA): engines, not rebuilt here. Each name in bin/ is
# this script. It checks that the input the arguments name is in the working folder (exit 2 if not),
# and writes a listing of its run (arguments, the folder's files) to <program>_output/<program>.lis,
# also beside its input as <input>.lis (.LIS for an .INP input), as the programs name their listings,
# for SIMA sima.log, and for sestra a results file (the listing) named as the wind tasks look for it:
# the RNAM prefix of its input, R_, the structure file's superelement number, .SIN; for the Wasim
# setup the journal its input names (<JOURNAL>.jou) and setup_nml.log; exit 0.
program=$(basename "$0")
input=""
for argument in "$@"; do
  case "$argument" in
    /input=*) input=${argument#/input=} ;;
  esac
done
[ "$program" = wadam ] && input=WADAM1.FEM
if [ -n "$input" ] && [ ! -f "$input" ] && [ ! -f "$input.inp" ]; then
  echo "$program: input file $input not found in $(pwd)" >&2
  exit 2
fi
echo "$program (stand-in) $*"
mkdir -p "${program}_output"
{ echo "program: $program"; echo "arguments: $*"; echo "files:"; ls -1; } > "${program}_output/$program.lis"
if [ -n "$input" ]; then
  case "$input" in *.INP) listing="${input%.*}.LIS" ;; *) listing="${input%.*}.lis" ;; esac
  cp "${program}_output/$program.lis" "$listing"
fi
[ "$program" = sre ] && echo "sre (stand-in) $*" > sima.log
case "$program" in
  [Ww]asim_[Ss]etup)
    journal=$(awk '$1 == "JOURNAL" { gsub("\047", "", $2); print $2 }' "$input.inp")
    cp "${program}_output/$program.lis" "${journal:-$program}.jou"
    cp "${program}_output/$program.lis" setup_nml.log ;;
esac
if [ "$program" = sestra ] && [ -f "$input" ]; then
  results=$(awk '$1 == "RNAM" { print $2 }' "$input")
  for structure in "$(awk '$1 == "INAM" { print $2 }' "$input")"T*.FEM; do
    [ -f "$structure" ] || continue
    number=${structure##*T}
    cp "${program}_output/$program.lis" "${results}R_${number%.FEM}.SIN"
  done
fi
exit 0
